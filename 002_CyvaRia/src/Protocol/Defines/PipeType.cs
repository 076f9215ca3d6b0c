using CynoNia.Model.Wins;
using CynoNia.SDK;


namespace CyvaRia.Protocol.Defines
{
    public enum PipeType
    {
        CmdPipe,//命令通讯管道
        LivePipe,//单码流通讯管道
        PlaybackPipe,//录像回放通讯管道
        LocalPbPipe,//本地回放通讯管道
        WebPipe,    //Web通讯管道
        DataAgentPipe,//数据代理通讯管道
    }
}
