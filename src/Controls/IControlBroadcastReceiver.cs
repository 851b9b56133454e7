namespace MixConfigurator.Controls
{
    /// <summary>
    /// What ControlBroadcast can tell a control.
    /// </summary>
    public enum BroadcastType
    {
        ReloadHighlight,
        ReloadNormalize
    }

    /// <summary>
    /// A control that reacts to ControlBroadcast.Broadcast.
    /// </summary>
    public interface IControlBroadcastReceiver
    {
        void BroadcastReceive(BroadcastType type);
    }
}
