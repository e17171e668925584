/*
 * Contract for handlers that turn a JsonPacket request into a JsonPacket response.
 */
using ALROREN.Center.Comm.Packets;

namespace ALROREN.Service.Handlers
{
    public interface IHandler
    {
        JsonPacket Handle(JsonPacket req);
    }
}
