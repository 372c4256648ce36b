/*
 * Defines the result objects returned from operations: ResponsedResult with a success flag, error
 * text, value and child callback name, and HandleResult with its generic form, holding an integer
 * code, message and data. The HandleResult types map success to ResultCode 0 and failure to 1.
 * IsSuccess is computed from the code on every read, so setting ResultCode directly changes it
 * too.
 */
using System;
namespace Com.FenvoTo
{
    /// <summary>
    /// 返回结果
    /// </summary>
    public  class ResponsedResult
    {
       
        /// <summary>
        /// 初始化
        /// </summary>
        public ResponsedResult()
        {
            //默认领取为false
            this.Result = false;
            // Strings start empty rather than null so readers need no null checks; Value also
            // starts as an empty string although typed object.
            this.ErrorInfo = string.Empty;
            this.Value = string.Empty;
            this.ChildCallback = "";
        }

        public bool Result { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// 子回调
        /// </summary>
        public string ChildCallback { get; set; }

    }

    public class HandleResult
    {
        /// <summary>
        /// 结果：0成功，1失败，2其他
        /// </summary>       
        public int ResultCode { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>        
        public string Message { get; set; }

        /// <summary>
        /// 结果数据体
        /// </summary>        
        public Object Data { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public HandleResult()
        {
            // A parameterless instance counts as failed (code 1) until changed; Data starts as an
            // empty string, whereas the generic type uses default(T).
            this.ResultCode = 1;
            this.Message = "";
            this.Data = "";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public HandleResult(bool result, string message, Object data)
        {
            // The bool maps only to 0 or 1; code 2 from the doc comment can be set only through
            // the ResultCode setter.
            this.ResultCode = result ? 0 : 1;
            this.Message = message;
            this.Data = data;
        }

        /// <summary>
        /// 结果是否成功
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                // Any code but 0, including 2, reads as not successful.
                return (this.ResultCode == 0);
            }
        }
    }

    public class HandleResult<T>
    {
        /// <summary>
        /// 结果：0成功，1失败，2其他
        /// </summary>       
        public int ResultCode { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>        
        public string Message { get; set; }

        /// <summary>
        /// 结果数据体
        /// </summary>        
        public T Data { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public HandleResult()
        {
            this.ResultCode = 1;
            this.Message = "";
            // default(T) is null for reference types and zero for numeric types.
            this.Data = default(T);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public HandleResult(bool result, string message, T data)
        {
            this.ResultCode = result ? 0 : 1;
            this.Message = message;
            this.Data = data;
        }

        /// <summary>
        /// 结果是否成功
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return (this.ResultCode == 0);
            }
        }
    }
}
