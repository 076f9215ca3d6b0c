using CynoNia.Defines.CloudDefines;
using EvraVia.ViewsModule.CloudMsgModle;
using VMSDatabase.Model.Database;
using Xunit;

namespace VMS.Tests.EvraVia.CloudMsg
{
    /// <summary>
    /// A message from the push server (CloudMsgPushModule -> IVYCloudMsgView) is read by
    /// CloudMsgUIModule.SavePushCloudMsg (CloudMsgBusiness.AnalysisOneMsgToMember) into the record
    /// whose id the pop-up notice (NotificationWindow) looks up and whose kind the list shows.
    /// </summary>
    public class CloudMsgTests
    {
        [Fact]
        public void PushedAlarmIsReadIntoTheRecordTheNoticeShows()
        {
            // Reading a setting creates a missing settings file: keep it in a scratch folder.
            using (new ScratchClientFolder("vms-cloudmsg"))
            {
                string sPushed = "{\"msgId\":\"90017\",\"nvrMac\":\"AABBCCDDEEFF\",\"mac\":\"112233445566\",\"msgTime\":\"1700000000\","
                    + "\"msg_type\":\"1\",\"modelId\":\"human_detec\",\"title\":\"Front door\",\"aps\":{\"alert\":\"Person\"}}";

                CloudMsgUIModule.SavePushCloudMsg(sPushed, out CloudMsgInfoInDb objMsg);

                Assert.Equal("90017", objMsg.MsgId);
                Assert.Equal("AABBCCDDEEFF", objMsg.DevMac);
                Assert.Equal("1700000000", objMsg.TimeStamp);
                Assert.Equal("Person", objMsg.AlertText);
                Assert.Equal(1, objMsg.ContentAvailable);
                // The IoT model id overrides msg_type.
                Assert.Equal(CloudMsgTypeInVMS.HumanAlarm, CloudMsgUIModule.TranslateMsgToVMSType(objMsg.MsgType, objMsg.Title, out string sDescription));
                Assert.Equal("Front door", sDescription);
            }
        }
    }
}
