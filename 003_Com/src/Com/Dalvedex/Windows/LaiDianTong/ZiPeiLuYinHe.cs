/*
 * Opens a telephony device through BriSDKLib, registers one native callback per channel, and on
 * each callback reads the caller number and hands accepted numbers to
 * LaiDianTongCommon.getLaiDianTongPhone. OpenDevice has to run before any callback can arrive, and
 * CloseDevice closes the device again.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Com.FenvoTo;

namespace Com.Dalvedex.Windows.LaiDianTong
{
    public class ZiPeiLuYinHe
    {
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        delegate void ProcEventCallback(short uChannelID, Int32 dwUserData, Int32 lType, Int32 lHandle, Int32 lResult, Int32 lParam, IntPtr pData, IntPtr pDataEx);

        /// <summary>
        /// The delegate is held in a static field so it stays alive while native code keeps the
        /// function pointer made from it; a collected delegate would leave that pointer dangling.
        /// </summary>
        private static ProcEventCallback procEvent;
        public static void OpenDevice()
        {
            try
            {

                if (BriSDKLib.QNV_OpenDevice(0, 0, "") <= 0 || BriSDKLib.QNV_DevInfo(0, 7) <= 0)
                {
                    Log.WriteLog("在线预订云点来电通设备打开失败!");
                    return;
                }

                procEvent = new ProcEventCallback(procEventCallback);
                // The loop bound is fetched again from the SDK on every pass, and each channel
                // index gets the same callback.
                for (Int16 i = 0; i < BriSDKLib.QNV_DevInfo(-1, 7); i++)
                {
                    BriSDKLib.QNV_Event(i, 32, 0, System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(procEvent), new StringBuilder(0), 0);
                }
            }
            catch(Exception ex)
            {
                Log.WriteLog("在线预订云点来电通设备打开失败!失败原因:" + ex.ToString());
            }
        }
        /// <summary>
        /// 回调事件响应
        /// </summary>
        /// <param name="uChannelID">声道ID</param>
        /// <param name="dwUserData">用户定义的数据</param>
        /// <param name="lType">事件类型</param>
        /// <param name="lHandle">句柄</param>
        /// <param name="lResult">结果</param>
        /// <param name="lParam">事件参数</param>
        /// <param name="pData">数据指针</param>
        /// <param name="pDataEx">保留数据指针</param>
        private static void procEventCallback(Int16 uChannelID, Int32 dwUserData, Int32 lType,
            Int32 lHandle, Int32 lResult, Int32 lParam, IntPtr pData, IntPtr pDataEx)
        {
            Int32 vStartRecordStatus;

            vStartRecordStatus = BriSDKLib.QNV_GetDevCtrl(uChannelID, 30);
            int ret = BriSDKLib.QNV_CallLog(uChannelID, 5, "", 0);
            if (1 == ret)
            {
                byte[] buffer = new byte[256];
                int phonelen = BriSDKLib.QNV_CallLog(uChannelID, 7, ref buffer[0], 256);
                if (phonelen > 0)
                {
                    // Only the first phonelen bytes of the buffer are decoded.
                    string phone = Encoding.Default.GetString(buffer, 0, phonelen);
                    // A non-empty number that differs from the last accepted one passes. The same
                    // number passes again only when vStartRecordStatus is not 1 and more than 120
                    // seconds have gone by. For example, the same number 100 seconds after it was
                    // accepted is dropped, while at 121 seconds it goes through. An accepted
                    // number also updates the shared fields used for this check.
                    if (!(string.IsNullOrEmpty(phone) || phone.Equals(LaiDianTongCommon.currentPhone)) || (phone.Equals(LaiDianTongCommon.currentPhone) && vStartRecordStatus != 1 && DateTime.Compare(DateTime.Now, LaiDianTongCommon.currentPhoneCallTime.AddSeconds(120)) > 0))
                    {
                        LaiDianTongCommon.currentPhone = phone;
                        LaiDianTongCommon.currentPhoneCallTime = DateTime.Now;
                        LaiDianTongCommon.getLaiDianTongPhone(phone);
                    }
                }
            }
        }
        /// <summary>
        ///关闭设备
        /// </summary>
        public static void CloseDevice()
        {
            try
            {
                BriSDKLib.QNV_CloseDevice(255, 0);
                // The message is logged once the call returns, whatever value it returns.
                Log.WriteLog("在线预订云点来电通设备已关闭");
            }
            catch (Exception ex)
            {
                Log.WriteLog("在线预订云点来电通已关闭!失败原因:" + ex.ToString());
            }
        }
    }
}
