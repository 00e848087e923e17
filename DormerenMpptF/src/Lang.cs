namespace Dormeren.MpptF
{
    /// <summary>
    /// 语言
    /// </summary>
    public enum Lang
    {
        /// <summary>
        /// 汉语
        /// </summary>
        ChineseSimplified = 0,
        /// <summary>
        /// 英语
        /// </summary>
        English = 1
    }
}
