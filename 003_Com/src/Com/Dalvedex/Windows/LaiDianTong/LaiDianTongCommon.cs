/*
 * Routes caller-ID handling by two local settings and turns an incoming number into a call record
 * in the hosted page. OpenLaiDianTongDevice and CloseLaiDianTongDevice do nothing unless
 * useLaiDianTong is "1"; they then pick the HaiFeng file watcher or the ZiPeiLuYinHe device by the
 * ldtBand value. Both sources end in getLaiDianTongPhone, which may first restore the main window
 * and then passes a matching mobile or landline number to the page's InsertPhoneCallRecord script
 * function.
 */
using System;

using System.Windows.Forms;
using Com.FenvoTo;
namespace Com.Dalvedex.Windows.LaiDianTong
{
    public class LaiDianTongCommon
    {
        /// <summary>
        /// These hold the last number and time accepted by the ZiPeiLuYinHe callback, which uses
        /// them to drop repeats; the HaiFeng path neither reads nor sets them.
        /// </summary>
        public static string currentPhone = "";
        public static DateTime currentPhoneCallTime = DateTime.Now;
        /// <summary>
        /// 打开来电通设备
        /// </summary>
        public static void OpenLaiDianTongDevice()
        {
            string useLaiDianTong = Settings.GetLocalSettings<string>("useLaiDianTong", "0");
            string ldtBand = Settings.GetLocalSettings<string>("ldtBand", "海风");

            if (useLaiDianTong.Equals("1"))
            {
                // When ldtBand is unset, it defaults to the first case. Any other value matches no
                // case, and nothing is opened.
                switch (ldtBand)
                {
                    case "海风":
                        HaiFeng.loadLaiDianTongData();
                        break;
                    case "菜么么来电通":
                        Com.Dalvedex.Windows.LaiDianTong.ZiPeiLuYinHe.OpenDevice();
                        break;
                }


            }
        }

        /// <summary>
        /// 关闭来电通设备
        /// </summary>
        public static void CloseLaiDianTongDevice()
         {
            string useLaiDianTong = Settings.GetLocalSettings<string>("useLaiDianTong", "0");
            string ldtBand = Settings.GetLocalSettings<string>("ldtBand", "海风");
            if (useLaiDianTong.Equals("1"))
            {
                switch (ldtBand)
                {
                    case "海风":
                        HaiFeng.closeProcesses();
                        break;
                    case "菜么么来电通":
                        Com.Dalvedex.Windows.LaiDianTong.ZiPeiLuYinHe.CloseDevice();
                        break;
                }
            }
        }
        /// <summary>
        /// 获取来电通电话号码，并且传递到html
        /// </summary>
        /// <param name="phone"></param>
        public static void getLaiDianTongPhone(string phone)
        {
            try
            {


                string autoBounced = Settings.GetLocalSettings<string>("autoBounced", "0");
                if ("1".Equals(autoBounced))
                {
                    // This runs on watcher and native callback threads, so the window change is
                    // posted to the form's UI thread. Only a minimized window is changed, and it
                    // becomes maximized rather than returning to its earlier size.
                    DesktopInterop.FormInstance.BeginInvoke((MethodInvoker)delegate
                    {
                        if (DesktopInterop.FormInstance.WindowState == FormWindowState.Minimized)
                        {
                            DesktopInterop.FormInstance.WindowState = FormWindowState.Maximized;

                        }
                    }
                        );
                }

            }
            catch (Exception ex)
            {
            }
            try
            {
                Log.WriteLog("来电通电话:" + phone);
                //固定电话
                string regTel = @"^(\d{3,4}-)?\d{6,8}$";
                //手机号
                string regCell = @"^0?1[3,4,5,6,7,8,9][0-9]{9}$";

                // The mobile pattern is tried first. A number with a leading 0, such as
                // "013812345678" (12 characters), is cut to its last 11 characters, "13812345678".
                // A landline such as "010-12345678" matches the second pattern, and a number
                // matching neither is only logged above.
                if (System.Text.RegularExpressions.Regex.IsMatch(phone, regCell))
                {
                    if (phone.Length >= 12)
                        phone = phone.Substring(phone.Length - 11, 11);
                    DesktopInterop.LoadUrl("javascript:InsertPhoneCallRecord('" + phone + "')");

                }
                else
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(phone, regTel))
                    {
                        DesktopInterop.LoadUrl("javascript:InsertPhoneCallRecord('" + phone + "')");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("获取来电通电话失败(getLaiDianTongPhone)错误原因:" + ex.ToString());
            }


        }

    }
}
