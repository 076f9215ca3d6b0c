/*
 * Models e-mail alarm settings read from and written to a device as JSON.
 * MailAllConfigsInGetMethod holds every field the device reports. Each of the two set shapes is
 * built from it by its constructor, which copies only the fields that shape declares, so
 * serializing it sends just those keys: plain SMTP login for MailConfigsInSetMethodOld, OAuth2 for
 * MailConfigsInSetMethodAuth2.
 */
namespace CynoNia.Defines.DeviceDefines
{
    using Model.Wins;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class NetworkMailConfigs 
    {
        /// <summary>
        /// Upper bound on receivers; nothing in these classes checks the reciever lists against it.
        /// </summary>
        public const int _nMaxMailReceiver = 4;
    }

    //This original one get/set completed by web
    [Serializable]
    public class MailAllConfigsInGetMethod
    {
        [JsonProperty("ret")]
        public int ret;
        [JsonProperty("isEnable")]
        public int isEnable;
        [JsonProperty("isNeedOAuth2")]
        public int isNeedOAuth2;
        [JsonProperty("Usercode")]
        public string Usercode;
        [JsonProperty("isNeedAuth")]
        public int isNeedAuth;
        [JsonProperty("port")]
        public int port;
        [JsonProperty("tls")]
        public int tls;
        [JsonProperty("server")]
        public string server;
        [JsonProperty("sender")]
        public string sender;
        [JsonProperty("user")]
        public string user;
        [JsonProperty("password")]
        public string password;
        [JsonProperty("reciever")]
        public List<string> reciever = new List<string>();
    }

    //This one get/set completed by client pc.
    [Serializable]
    public class MailConfigsInSetMethodOld
    {
        [JsonProperty("ret")]
        public int ret;
        [JsonProperty("isEnable")]
        public int isEnable;
        [JsonProperty("isNeedAuth")]
        public int isNeedAuth;
        [JsonProperty("port")]
        public int port;
        [JsonProperty("tls")]
        public int tls;
        [JsonProperty("server")]
        public string server;
        [JsonProperty("sender")]
        public string sender;
        [JsonProperty("user")]
        public string user;
        [JsonProperty("password")]
        public string password;
        [JsonProperty("reciever")]
        public List<string> reciever = new List<string>();

        /// <summary>
        /// Copies the SMTP fields one by one; isNeedOAuth2 and Usercode are left out, so they never
        /// reach the serialized body.
        /// </summary>
        public MailConfigsInSetMethodOld(in MailAllConfigsInGetMethod objMainInfosFromUI)
        {
            try
            {
                ret = objMainInfosFromUI.ret;
                isEnable = objMainInfosFromUI.isEnable;
                // Assigns the same list instance, not a copy, so later edits to either object's
                // list show in both.
                reciever = objMainInfosFromUI.reciever;
                isNeedAuth = objMainInfosFromUI.isNeedAuth;
                port = objMainInfosFromUI.port;
                tls = objMainInfosFromUI.tls;
                server = objMainInfosFromUI.server;
                sender = objMainInfosFromUI.sender;
                user = objMainInfosFromUI.user;
                password = objMainInfosFromUI.password;
                
            }
            catch (Exception err)
            {
                // A failure part way, such as a null source, stops the copy: fields already set
                // keep their values, the rest stay at their defaults, and the exception is passed
                // to ExceptionHelper.ExceptionParser.
                ExceptionHelper.ExceptionParser(false, in err, true);
            }
           
        }
    }

    //This one get/set completed by client pc.
    [Serializable]
    public class MailConfigsInSetMethodAuth2
    {
        [JsonProperty("ret")]
        public int ret;
        [JsonProperty("isEnable")]
        public int isEnable;
        [JsonProperty("isNeedOAuth2")]
        public int isNeedOAuth2; //必填, 验证方式，是否需要OAuth2验证  0：否 1：是
        [JsonProperty("Usercode")]
        public string Usercode; //必填,OAuth2验证授权码
        [JsonProperty("reciever")]
        public List<string> reciever = new List<string>();

        /// <summary>
        /// Copies only the status, enable flag, receivers and OAuth2 fields; server, port, TLS and
        /// login fields are dropped, so the body sent for OAuth2 omits them.
        /// </summary>
        public MailConfigsInSetMethodAuth2(in MailAllConfigsInGetMethod objMainInfosFromUI)
        {
            try
            {
                ret = objMainInfosFromUI.ret;
                isEnable = objMainInfosFromUI.isEnable;
                // As in the plain variant, the list is shared with the source object.
                reciever = objMainInfosFromUI.reciever;
                isNeedOAuth2 = objMainInfosFromUI.isNeedOAuth2;
                Usercode = objMainInfosFromUI.Usercode;
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, in err, true);
            }
        }
    }

}
