/*
 * Copies the fields of a dynamically typed cloud message into a CloudMsgInfoInDb record that is
 * passed by reference, so the caller receives the filled record. Title, description, sound, media,
 * image id and message type overwrite the record's values whenever they are present. Timestamp,
 * device MAC and message id are written only while the record's own value is empty. A per-language
 * block can then replace title and description, falling back to the "ENU" entry when the localized
 * text carries a marker prefix.
 */
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using System;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    partial class CloudMsgBusiness
    {
        /// <summary>
        /// Returns true only when every step finishes. Null content returns false without touching
        /// the record. If a step throws, the fields assigned before it stay set and the result is
        /// false.
        /// </summary>
        public static bool AnalysisOneMsgToMember(LocalLanguage nLanType, dynamic objMsgContent, ref CloudMsgInfoInDb objCloudMsgInfoInDb)
        {
            bool bRet = false;

            try
            {
                if (null == objMsgContent)
                {
                    return bRet;
                }

                if (objMsgContent.title != null)
                {
                    objCloudMsgInfoInDb.Title = (string)objMsgContent.title;
                }

                if (objMsgContent.description != null)
                {
                    objCloudMsgInfoInDb.Description = (string)objMsgContent.description;
                }

                if (objMsgContent.msgTime != null)
                {
                    string strTimeStamp = objCloudMsgInfoInDb.TimeStamp;
                    // An existing timestamp is kept, so a record that already has one is not
                    // overwritten by later parsing.
                    if (StringHelper.IsEmpty(ref strTimeStamp))
                    {
                        objCloudMsgInfoInDb.TimeStamp = (string)objMsgContent.msgTime;
                    }

                }

                // nvrMac takes precedence over mac. The mac field is read only when nvrMac is
                // missing, not when nvrMac is present but the record already has a MAC.
                if (objMsgContent.nvrMac != null)
                {
                    string strDevMac = objCloudMsgInfoInDb.DevMac;
                    if (StringHelper.IsEmpty(ref strDevMac))
                    {
                        objCloudMsgInfoInDb.DevMac = (string)objMsgContent.nvrMac;
                    }

                }
                else
                {
                    if (objMsgContent.mac != null)
                    {
                        string strDevMac = objCloudMsgInfoInDb.DevMac;
                        if (StringHelper.IsEmpty(ref strDevMac))
                        {
                            objCloudMsgInfoInDb.DevMac = (string)objMsgContent.mac;
                        }

                    }
                }

                if (objMsgContent.sound != null)
                    objCloudMsgInfoInDb.Sound = (string)objMsgContent.sound;

                if (objMsgContent.media != null)
                    objCloudMsgInfoInDb.Media = objMsgContent.media.ToString();

                if (objMsgContent.imageBaseInfoId != null)
                    objCloudMsgInfoInDb.ImageBaseInfoIdEx = objMsgContent.imageBaseInfoId.ToString();
                // The message id follows the same fill-only-when-empty rule as the timestamp and
                // MAC.
                string strMsgId = objCloudMsgInfoInDb.MsgId;
                if (StringHelper.IsEmpty(ref strMsgId))
                {
                    if (objMsgContent.msgId != null)
                        objCloudMsgInfoInDb.MsgId = (string)objMsgContent.msgId;
                }
                // msgType wins over msg_type. A non-numeric value makes Convert.ToInt32 throw,
                // which ends in the catch and a false result.
                if (objMsgContent.msgType != null)
                {
                    objCloudMsgInfoInDb.MsgType = Convert.ToInt32(objMsgContent.msgType.ToString());
                }
                else
                {
                    if (objMsgContent.msg_type != null)
                    {
                        objCloudMsgInfoInDb.MsgType = Convert.ToInt32(objMsgContent.msg_type.ToString());
                    }
                }

                // This runs after the msgType parsing because TranslateIotModelIdToMsgType
                // receives the current type and may rewrite it from the model id.
                if (objMsgContent.modelId != null)
                {
                    string strInfo = objMsgContent.modelId.ToString();
                    int nMsgType = objCloudMsgInfoInDb.MsgType;
                    TranslateIotModelIdToMsgType(strInfo, ref nMsgType);
                    objCloudMsgInfoInDb.MsgType = nMsgType;
                }

                if (objMsgContent.aps != null)
                {
                    var aps = objMsgContent.aps;
                    if (aps.alert != null)
                    {
                         objCloudMsgInfoInDb.AlertText = (string)aps.alert;
                    }
                    if (aps.badge != null)
                    {
                         objCloudMsgInfoInDb.Badge = (int)aps.badge;
                    }
                    // The indexer is needed because the hyphenated key cannot be written as a
                    // member name. When the key is absent, ContentAvailable defaults to 1.
                    int isContentAvailable = (aps["content-available"] != null) ? (int)aps["content-available"] : 1;
                    objCloudMsgInfoInDb.ContentAvailable = isContentAvailable;
                }
                if (objMsgContent.mulitLangContents != null)
                {
                    string strMsgLang = string.Empty;
                    var objMuliMsg = objMsgContent.mulitLangContents;

                    // Localized text is used only when the UI language maps to a cloud language
                    // code and the message has an entry under that code. Otherwise the top-level
                    // title and description remain.
                    if (LanguageDefines.TranslateToCloudLanguage(nLanType, ref strMsgLang) && objMuliMsg[strMsgLang] != null)
                    {
                        if (objMuliMsg[strMsgLang].title != null)
                        {
                            objCloudMsgInfoInDb.Title = (string)(objMuliMsg[strMsgLang].title);
                        }

                        if (objMuliMsg[strMsgLang].description != null)
                        {
                            objCloudMsgInfoInDb.Description = (string)(objMuliMsg[strMsgLang].description);
                        }

                        // A localized title starting with "#@# " is swapped for the ENU title with
                        // every "#@# " removed; for example, an ENU title of "#@# Motion" becomes
                        // "Motion".
                        if (objCloudMsgInfoInDb.Title.StartsWith("#@# ") && objMuliMsg["ENU"] != null)
                        {
                            objCloudMsgInfoInDb.Title = (string)(objMuliMsg["ENU"].title);
                            objCloudMsgInfoInDb.Title = objCloudMsgInfoInDb.Title.Replace("#@# ", "");
                        }

                        if (objCloudMsgInfoInDb.Description.StartsWith("#@# ") && objMuliMsg["ENU"] != null)
                        {
                            objCloudMsgInfoInDb.Description = (string)(objMuliMsg["ENU"].description);
                            objCloudMsgInfoInDb.Description = objCloudMsgInfoInDb.Description.Replace("#@# ", "");
                        }
                    }
                }
                bRet = true;

            }
            catch (Exception ex)
            {
                // The exception is passed to the shared helper, and the method then returns the
                // still-false result.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }
    }
}
