using System;

namespace Dormeren.MpptF
{
    /// <summary>
    /// 语言服务
    /// </summary>
    public interface ILanguageService
    {
        /// <summary>
        /// 当前语言
        /// </summary>
        Lang CurrentLanguage { get; set; }
        /// <summary>
        /// 当前语言的字符串
        /// </summary>
        string CurrentLanguageString { get; set; }
        /// <summary>
        /// 语言切换后发生
        /// </summary>
        event EventHandler<LanguageChangedEventArgs> OnLanguageChanged;
        /// <summary>
        /// 从预定义的资源文件中获取相应语言下的文本
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string L(string key);
        /// <summary>
        /// 根据语言字符串获取语言
        /// </summary>
        Lang GetLanguageByLanguageString(string langString);
        /// <summary>
        /// 根据语言获取语言字符串
        /// </summary>
        string GetLanguageStringByLanguage(Lang lang);
    }
}
