namespace Mode
{
    /// <summary>
    /// The signed-in account, as Dal.bi.User.GetUserInfo reads it.
    /// </summary>
    public class BiliUserInfo
    {
        public int Mid { get; set; }
        public string UName { get; set; }
        public string Face { get; set; }
        public int Scores { get; set; }
        public int Coins { get; set; }
        public int BCoins { get; set; }
        public string Sign { get; set; }
        /// <summary>
        /// The Level_Info_ properties hold the level figures in this flat class. The tests expect a
        /// current level of 4 for the demo account.
        /// </summary>
        public int Level_Info_Next_EXP { get; set; }
        public int Level_Info_Current_Level { get; set; }
        public int Level_Info_Current_Min { get; set; }
        public int Level_Info_Current_EXP { get; set; }
        public int VipType { get; set; }
        public int VipStatus { get; set; }
        public string UserStatus { get; set; }
    }
}
