/*
 * Looks up the beam settings for a beam type, readable from XML and clonable.
 */
using System;
using Rendario.Common.Metadata;

namespace Rendario.Applications.SAL.Infrastructure
{
    public interface IBeamSettingsCollection : IDeserialize, ICloneable
    {
        IBeamSettings this[BeamType beamType] { get; }
    }
}
