/*
 * Acts as a static event hub: window code subscribes handlers to the On* events, and any other
 * code calls the matching static method to show messages, notices and forms, manage tabs or load
 * URLs without holding a reference to the window. Each method forwards its arguments unchanged
 * through a null-conditional Invoke, so a call made before any handler is attached does nothing
 * and raises no error. Handlers run synchronously on the caller's thread; nothing here switches to
 * the UI thread.
 */
using System;
using System.Windows.Forms;

namespace Com.FenvoTo
{
    public static class DesktopInterop
    {
        #region 委托声明
        public delegate void MethodCallOneParamTimeDelegate(DateTime time);
        public delegate void MethodCallOneParamStringDelegate(string message);
        public delegate void MethodCallTwoParamsDelegate(string message, string title);
        public delegate void MethodCallDelegate();
        public delegate void MethodCallOneParamIntDelegate(int p);
        public delegate void MethodCallOneParamEnumDelegate(ShowFormType type);

        /// <summary>
        /// Tab kind travels as a plain int here, whereas LoadUrlSpecialType uses the TabType enum.
        /// </summary>
        public delegate void AddTabDelegate(int tabType,string text, string url);
        #endregion
        #region 事件声明
        //显示消息浮框
        public static event MethodCallOneParamStringDelegate OnShowMessage;

        //显示消息窗口
        public static event MethodCallOneParamStringDelegate OnShowMessageForm;
        public static event MethodCallTwoParamsDelegate OnShowMessageBox;
        public static event MethodCallOneParamStringDelegate OnShowToast;
        public static event MethodCallOneParamStringDelegate OnLoadUrl;
        /// <summary>
        /// A delegate type declared among the events; it carries the TabType and url for
        /// OnLoadUrlSpecialType.
        /// </summary>
        public  delegate void LoadUrlSpecialTypeDelegate(TabType type, string url);
        public static event MethodCallDelegate OnShowAllNotice;
        public static event MethodCallDelegate OnShowNotice;
        public static event MethodCallDelegate OnCloseNoticeFrom;
        public static event MethodCallDelegate OnCloseWindow;
        public static event MethodCallOneParamEnumDelegate OnShowForm;

        /// <summary>
        /// Subscribers receive tabType, caption text and url in that order; CloseTab later names a
        /// tab only by the same int tabType.
        /// </summary>
        public static event AddTabDelegate OnAddTab;
        public static event MethodCallOneParamIntDelegate OnCloseTab;
        public static event MethodCallDelegate OnCloseAllTab;
        public static event LoadUrlSpecialTypeDelegate OnLoadUrlSpecialType;
        #endregion
        /// <summary>
        /// Static, so one form reference is shared across the process; nothing in this class
        /// assigns or reads it.
        /// </summary>
        public static Form FormInstance { get; set; }

        public static void ShowMessageForm(string message)
        {
            // Like every method below, this only raises its event; what is shown, and how, is
            // decided by the subscriber.
            OnShowMessageForm?.Invoke(message);
        }

        public static void ShowMessage(string message)
        {
            OnShowMessage?.Invoke(message);
        }

        public static void ShowMessageBox(string message, string title)
        {
            OnShowMessageBox?.Invoke(message, title);
        }

        public static void ShowToast(string message)
        {
            OnShowToast?.Invoke(message);
        }

        public static void LoadUrl(string url)
        {
            OnLoadUrl?.Invoke(url);
        }
        /// <summary>
        /// 调用特殊类型显示地址
        /// </summary>
        /// <param name="type"></param>
        /// <param name="url"></param>
        public static void LoadUrlSpecialType(TabType type, string url)
        {
            // Unlike LoadUrl, the subscriber also gets a TabType telling where the url belongs.
            OnLoadUrlSpecialType?.Invoke(type, url);
        }

        public static void ShowAllNotice()
        {
            OnShowAllNotice?.Invoke();
        }

        public static void ShowNotice()
        {
            // Takes no arguments, so ShowNotice and ShowAllNotice differ only in which event is
            // raised.
            OnShowNotice?.Invoke();

        }

        public static void CloseNoticeFrom()
        {
            OnCloseNoticeFrom?.Invoke();
        }
        
        public static void AddTab(int tabType,string text, string url)
        {
            OnAddTab?.Invoke(tabType,text, url);
        }

        public static void CloseTab(int tabType)
        {
            // The same int kind passed to AddTab is used here to pick the tab to close.
            OnCloseTab?.Invoke(tabType);
        }

        public static void CloseAllTab()
        {
            OnCloseAllTab?.Invoke();
        }

        public static void CloseWindow()
        {
            OnCloseWindow?.Invoke();
        }

        /// <summary>
        /// 设置当前显示窗体的类型
        /// </summary>
        /// <param name="type"></param>
        public static void ShowForm(ShowFormType type)
        {
            // The enum value is passed as is; the subscriber chooses which form to bring up.
            OnShowForm?.Invoke(type);
        }

    }
}
