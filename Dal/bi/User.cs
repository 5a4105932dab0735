/*
 * Restores a saved session cookie and loads the account profile with it. The constructor decrypts
 * the file written by Login.SaveCookie into PublicConfig.BilibiliCookie. GetUserInfo then sends
 * that cookie to the nav and coin-log APIs, builds a BiliUserInfo from both replies, and sets
 * IsLogin and PublicConfig.BilibiliIsLogin according to what nav reports.
 */
using Common;
using Mode;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dal.bi
{
    /// <summary>
    /// 账户信息类
    /// </summary>
    public class User
    {
        /// <summary>
        /// 是否登录
        /// </summary>
        public bool IsLogin;

        /// <summary>
        /// 构造方法
        /// </summary>
        public User()
        {
            IsLogin = false;
            if (File.Exists(Common.PublicConfig.BilibiliCookieFilePath))
            {
                // A file that decrypts to an empty string leaves IsLogin false. The cookie is not
                // checked against the server here; only GetUserInfo does that.
                Common.PublicConfig.BilibiliCookie = Common.Aes.Decrypt_AES(File.ReadAllText(Common.PublicConfig.BilibiliCookieFilePath));
                IsLogin = Common.PublicConfig.BilibiliCookie == string.Empty ? false : true;
            }
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns>返回BiliUserInfo类</returns>
        public BiliUserInfo GetUserInfo()
        {
            int true_num = 0;
            while (true)
            {
                try
                {
                    // Both replies are fetched on every round, so each retry repeats both
                    // requests.
                    string bag_obj = Common.NewC.GET_HTTP(string.Format("{0}api.bilibili.com/x/member/web/coin/log", PublicConfig.HttpProt), PublicConfig.BilibiliCookie, false);
                    Dictionary<string, object> bag_obj_json = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(bag_obj);

                    string http_str = Common.NewC.GET_HTTP(string.Format("{0}api.bilibili.com/x/web-interface/nav", PublicConfig.HttpProt), PublicConfig.BilibiliCookie, false);
                    Dictionary<string, object> json_obj = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(http_str);

                    BiliUserInfo _BiliUserInfo = new BiliUserInfo();
                    Dictionary<string, object> json_data = json_obj["data"] as Dictionary<string, object>;
                    // The login flag comes only from the nav reply. The coin-log reply is read
                    // only when that flag is true.
                    if ((bool)json_data["isLogin"])
                    {
                        Dictionary<string, object> bag_obj_data = bag_obj_json["data"] as Dictionary<string, object>;

                        Dictionary<string, object> vip_obj = json_data["vipStatus"] as Dictionary<string, object>;
                        int _Level_Info_Next_EXP = 0;
                        // next_exp is parsed leniently, and any non-numeric value leaves 0. The
                        // other numeric fields use Convert, which throws into the catch below.
                        int.TryParse(vip_obj["next_exp"].ToString(), out _Level_Info_Next_EXP);
                        // Coins is fixed at -1 and Sign at an empty string. BCoins, VipType,
                        // VipStatus and UserStatus come from the coin-log data, and everything
                        // else comes from nav.
                        _BiliUserInfo = new BiliUserInfo
                        {
                            Mid = Convert.ToInt32(json_data["mid"]),
                            UName = json_data["uname"].ToString(),
                            Face = json_data["face"].ToString(),
                            Scores = Convert.ToInt32(json_data["money"]),
                            Coins = -1,
                            BCoins = Convert.ToInt32(bag_obj_data["bcoin_balance"]),
                            Sign = "",
                            Level_Info_Next_EXP = _Level_Info_Next_EXP,
                            Level_Info_Current_Level = Convert.ToInt32(vip_obj["currentLevel"]),
                            Level_Info_Current_Min = Convert.ToInt32(vip_obj["currentMin"]),
                            Level_Info_Current_EXP = Convert.ToInt32(vip_obj["currentExp"]),
                            VipType = Convert.ToInt32(bag_obj_data["type"]),
                            VipStatus = Convert.ToInt32(bag_obj_data["status"]),
                            UserStatus = bag_obj_data["user_status"].ToString()
                        };
                        PublicConfig.BilibiliIsLogin = true;
                        IsLogin = true;
                        return _BiliUserInfo;
                    }
                    else
                    {
                        // The post-increment compares the old count. Rounds with true_num 0
                        // through 3 retry at once, and the fifth "not logged in" reply returns the
                        // placeholder, so nav is asked at most five times.
                        if (true_num++ > 3)
                        {
                            PublicConfig.BilibiliIsLogin = false;
                            IsLogin = false;
                            return new BiliUserInfo { UName = "猿版" };
                        }
                    }
                }
                catch
                {
                    // Any exception returns the placeholder at once, with no retry and without
                    // changing IsLogin or PublicConfig.BilibiliIsLogin.
                    return new BiliUserInfo { UName = "猿版" };
                }
            }
        }
    }
}
