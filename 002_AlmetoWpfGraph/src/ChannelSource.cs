/*
 * Lists where a channel's data comes from: internal, external, CAN or serial.
 */
namespace Almeto.Wpf.Graph
{
    public enum ChannelSource
    {
        Internal,
        External,
        Can,
        Serial
    }
}
