namespace CynoNia.Defines
{
    /****************************************************************
     * 
     * 子进程基础通用参数
     * 
     * ***************************************************************/
    public class ChildProcDefines
    {
        /* 父进程会每隔十秒去检测子进程是否还存活，若在30秒里子进程未通过管道连接去和父进程确认其已正常建立，就杀掉相同端口的所有子进程 */
        public const int _nChildKeyValidTimeoutSec = 30;
        /* 子进程会等待父进程通过匿名管道下发其存活所需的消息队列名字，30秒还未收到该消息时即自动退出 */
        public const int _nWaitChildReadAnonymousPipeSec = 30;
        /* 子进程会等待自己的管道管理器初始化成功，10秒内还未成功时即自动退出 */
        public const int _nWaitChildManagerInitSec = 10;
        /* 子进程为 1 分钟内不存在雪崩块提供管道服务时，就自动退出*/
        public const int _nNoChildConnPipeMaxMins = 1;
    };
};
