/*
 * Holds one callback entry: a callback type, a work type number and two callback slots.
 */
namespace CynoNia.Model.TaskDispatcher
{
    public class ThreadQueueParams
    {
        public ThreadCallBackType _nThreadCallBackType { get; set; }
        public int _nWorkType { get; set; }

        public ThreadCallBackFun1 _funThreadCallBack1 { get; set; }

        public ThreadCallBackFun2 _funThreadCallBack2 { get; set; }
    }
}
