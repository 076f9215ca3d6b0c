/*
 * Fetches the snapshot configuration for one device channel and copies it into the caller's view
 * objects. It checks the view, sends a JSON get command, parses the reply into a dynamic object,
 * then fills objDevSnapInfos and the storage path in objCommParams. Returns nResult, which also
 * carries the status back through ref.
 */
using System;
using System.Text;
using CyvaRia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using Newtonsoft.Json.Linq;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// 视频设置业务逻辑
    /// </summary>
    public partial class DevSetVideoBusiness
    {
        /// <summary>
        /// 获取设备抓图相关配置信息
        /// </summary>
        public static int HandleGetSnapInfos(
            ref int nResult,
            ref string sNotification,
            in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objCommParams,
            ref DevSnapInfos objDevSnapInfos )
        {
            // Exceptions go to ExceptionHelper and the current nResult is returned, so fields
            // written before the failure stay written.
            try
            {
                // A failed check stores a fixed error code in nResult and returns before any
                // command is sent.
                if( !SetupWindowHelper.CheckViewModule( objDevParams, objDevSnapInfos ) )
                {
                    return nResult = 267386882;
                }

                /* 发送获取数据请求 */
                uint ncmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SNAPSHOT_CONFIG;
                string strResp = "";
                // The payload is built from the device model and the operating channel.
                DevSetBusinessHelper.GetJsonChanModelCmd( objDevParams._nModel,
                                                          ( uint )objDevParams._nOperateChannel,
                                                          out byte[] aryCmd );
                // nResult first holds the send status; ParseCmdRespToResult may then replace it
                // while producing objJsonData.
                nResult = DeviceCmdManager.SetDevCommand( objDevParams,
                                                          ncmd,
                                                          aryCmd,
                                                          ref strResp );

                /* 解析设备返回数据 */
                DeviceCmdManager.ParseCmdRespToResult( ref strResp,
                                                       ref nResult,
                                                       out dynamic objJsonData );
                // On any non-success result, no output field is touched.
                if( nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS ) { return nResult; }

                if( objJsonData.isEnable == null ) { return nResult; }

                // These values are assigned without null checks, so a missing or mistyped value
                // may throw here and be caught below, leaving the later fields unset.
                objDevSnapInfos._bIsEnableTimeCapture = objJsonData.isEnable;
                objDevSnapInfos._nSnapQuality = objJsonData.snapQuality;
                objCommParams._nStoragePath = ( RECORD_STORE_LOCATION_PATH )objJsonData.saveLocation;
                objDevSnapInfos._nSnapTimingInterval = objJsonData.snapInterval;

                if( objJsonData.fileName != null )
                {
                    // The file name arrives Base64-encoded and is decoded as UTF-8.
                    objDevSnapInfos._sFileName = Encoding.UTF8.GetString(
                                                   StringHelper.FromBase64String(
                                                   objJsonData.fileName.ToString() ) );
                }

                if( objJsonData.isEnableFileName != null )
                {
                    objDevSnapInfos._bIsEnableFileName = objJsonData.isEnableFileName;
                }

                if( StringHelper.ParseDynamicToJArray( objJsonData.schedule, out JArray jArray ) == true )
                {
                    // Copies min(slots, entries): with 7 slots and 10 entries, 7 are copied. With
                    // fewer entries, the remaining slots keep their old values.
                    for( int j = 0; j < objDevSnapInfos._szDetectScheduleTime.Length && j < jArray.Count; j++ )
                    {
                        objDevSnapInfos._szDetectScheduleTime[ j ] = Convert.ToInt64( jArray[ j ] );
                    }
                }
            }
            catch( Exception ex )
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser( false, ref ex );
            }

            return nResult;
        }
    }
}
