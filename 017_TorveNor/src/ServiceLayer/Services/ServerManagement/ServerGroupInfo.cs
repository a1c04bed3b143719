namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class ServerGroupInfo
    {
    }
}
