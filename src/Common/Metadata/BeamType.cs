namespace Rendario.Common.Metadata
{
    /// <summary>
    /// The beams of the dual-beam instrument.
    /// </summary>
    public enum BeamType
    {
        Electron,
        Ion
    }
}
