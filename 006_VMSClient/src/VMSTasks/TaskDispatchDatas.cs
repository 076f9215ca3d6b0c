/*
 * Holds the shared FIFO queue that DispatchData fills and the worker drains; each item carries a
 * request head, inner head and detail bytes.
 */
using CyvaRia.Protocol.Defines;
using System;
using System.Collections.Concurrent;
using NamedPipeWrapper;

namespace VMSClient.VMSTasks {
  public class TaskDispatchDatas {
    public ConcurrentQueue<ReqDatas> _queueDatas = new ConcurrentQueue<ReqDatas>();

    public class ReqDatas {
      public IVYPrivProtocolHead objReqHead;
      public Object objReqInnerHead;
      public byte[] byteInnerDetail;
    }
  }
}
