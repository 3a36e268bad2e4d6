/*
 * Exposes a beam's type, tilt angle and settling times, readable from XML and clonable.
 */
using System;
using Rendario.Common.Metadata;

namespace Rendario.Applications.SAL.Infrastructure
{
    public interface IBeamSettings : IDeserialize, ICloneable
    {
        BeamType BeamType { get; }
        BeamSettlingTimes BeamSettlingTimes { get; set; }
        double? BeamTiltAngle { get; }
    }
}
