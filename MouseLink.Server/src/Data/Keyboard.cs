namespace MouseLink.Server.Data
{
    /// <summary>
    /// Click, Down and Up take the values 0, 1 and 2 in declaration order.
    /// </summary>
    public enum EN_KeybdAction
    {            
        Click,
        Down,
        Up,
    }

    /// <summary>
    /// Browser shortcuts, numbered 0 to 6 in declaration order. Reordering members changes their
    /// values.
    /// </summary>
    public enum EN_KeybdBrowserQuick
    {
        /// <summary>
        /// 返回上一頁
        /// </summary>
        BrowserBack,
        /// <summary>
        /// 前往下一頁
        /// </summary>
        BrowserForward,
        /// <summary>
        /// 重新整理
        /// </summary>
        BrowserRefresh,
        /// <summary>
        /// 開啟新分頁
        /// </summary>
        BrowserNewTab,
        /// <summary>
        /// 關閉目前分頁
        /// </summary>
        BrowserCloseTab,
        /// <summary>
        /// 開啟前一個分頁
        /// </summary>
        BrowserReCloseTab,
        /// <summary>
        /// 開啟搜尋
        /// </summary>
        BrowserSearch,
    }
}
