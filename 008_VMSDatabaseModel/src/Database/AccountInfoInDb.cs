using System;

namespace VMSDatabase.Model.Database
{
    /// <summary>
    /// 帐号信息数据
    /// </summary>
    public class AccountInfoInDb
    {
        /// <summary>
        /// 识别ID，唯一
        /// </summary>
        public string UniqueKey { get; set; }

        /// <summary>
        /// 操作键
        /// </summary>
        public string OperateKey { get; set; }

        /// <summary>
        /// 权限名称
        /// </summary>
        public string PrivilegeName { get; set; }

        /// <summary>
        /// 权限
        /// </summary>
        public int Privilege { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 帐号类型
        /// </summary>
        public int AccountScope { get; set; }

        /// <summary>
        /// PC机器码
        /// </summary>
        public string PcMac { get; set; }

        /// <summary>
        /// 帐号是否启用
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 是否自动登录
        /// </summary>
        public bool IsAutoLogin { get; set; }

        /// <summary>
        /// 是否记住密码
        /// </summary>
        public bool IsRememberLogin { get; set; }

        /// <summary>
        /// 是否帐号已锁
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// 验证错误计数
        /// </summary>
        public int FailAccessCounter { get; set; }

        /// <summary>
        /// 最后访问时间
        /// </summary>
        public string LastAccessTime { get; set; }

        /// <summary>
        /// 下一次访问时间
        /// </summary>
        public string NextAccessTime { get; set; }

        /// <summary>
        /// 启动模式
        /// </summary>
        public int StartupMode { get; set; }

        /// <summary>
        /// 访问模式
        /// </summary>
        public int AccessMode { get; set; }

        /// <summary>
        /// 退出模式
        /// </summary>
        public int ExitMode { get; set; }

        /// <summary>
        /// 是否可以为缺省后台管理员
        /// </summary>
        public int RunningTransformMode { get; set; }

        /// <summary>
        /// 是否允许删除
        /// </summary>
        public bool CanBeDelete { get; set; }

        /// <summary>
        /// access_token
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// refresh_token
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// user_id
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// country
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// beta_status
        /// </summary>
        public int BetaStatus { get; set; }

        /// <summary>
        /// need_bind
        /// </summary>
        public bool NeedBind { get; set; }

        /// <summary>
        /// current_max_msg_id
        /// </summary>
        public string CurrentMaxMsgId { get; set; }

        /// <summary>
        /// uid
        /// </summary>
        public string PCUid { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AccountInfoInDb()
        {
            // Privilege starts at 1 and CanBeDelete and IsEnable at true, so a new account is
            // enabled and deletable by default. The string keys, tokens and times other than PcMac
            // and Password are left null.
            try
            {
                // Init data...
                PcMac = "";

                Password = "";
                Privilege = 1;
                AccountScope = 0;
                IsEnable = true;
                IsAutoLogin = false;
                IsRememberLogin = false;
                IsLocked = false;
                FailAccessCounter = 0;
                StartupMode = 0;
                AccessMode = 0;
                ExitMode = 0;
                RunningTransformMode = 0;
                CanBeDelete = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
