/*
 * Checks that each DesktopInterop call raises the matching event with its arguments and in call
 * order. Calls with no handler, and calls made after a handler is removed, add nothing.
 */
using System.Collections.Generic;
using Com.FenvoTo;
using Xunit;

public class DesktopInteropTests
{
    [Fact]
    public void CallsAreRaisedToTheSubscriber()
    {
        var seen = new List<string>();
        // Held in a variable so that the same delegate can be removed later.
        DesktopInterop.MethodCallOneParamStringDelegate onUrl = url => seen.Add("url " + url);
        DesktopInterop.OnLoadUrl += onUrl;
        DesktopInterop.OnShowMessageBox += (message, title) => seen.Add(title + ":" + message);
        DesktopInterop.OnAddTab += (type, text, url) => seen.Add(type + text + url);
        DesktopInterop.OnLoadUrlSpecialType += (type, url) => seen.Add(type + url);
        DesktopInterop.OnShowForm += type => seen.Add("form " + type);
        DesktopInterop.OnCloseTab += type => seen.Add("close " + type);

        DesktopInterop.LoadUrl("javascript:f()");
        DesktopInterop.ShowMessageBox("已结账", "提示");
        DesktopInterop.AddTab(1, "预订", "a.html");
        DesktopInterop.LoadUrlSpecialType(TabType.菜么么预订, "b.html");
        DesktopInterop.ShowForm(default(ShowFormType));
        DesktopInterop.CloseTab(2);
        // ShowToast has no handler here, so it adds nothing to the list.
        DesktopInterop.ShowToast("no subscriber");
        DesktopInterop.OnLoadUrl -= onUrl;
        // The handler is gone, so this call adds nothing either.
        DesktopInterop.LoadUrl("ignored");

        Assert.Equal(new[] { "url javascript:f()", "提示:已结账", "1预订a.html", "菜么么预订b.html", "form " + default(ShowFormType), "close 2" }, seen);
    }
}
