namespace Rendario.Applications.SAL.Infrastructure
{
    public interface ISALConfiguration
    {
        #region Properties

        // Contains information about the stage, plc, sal and sim communication.
        ConnectionSettings ConnectionSettings { get; }

        // Contains information about the beam settling time for each beam type.
        IBeamSettingsCollection BeamSettingsCollection { get; }

        // Contains information about gas injection times.
        GasInjectionSettings GasInjectionSettings { get; }

        // Contains information about positioning.
        PositioningSettings PositioningSettings { get; }

        #endregion Properties
    }
}
