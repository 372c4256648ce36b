using System;

namespace Com.FenvoTo
{
	/// <summary>
	/// 表示此应用程序域中发生的异常。新定义的异常
	/// </summary>
	[Serializable]
	public class DalvedexException : ApplicationException
	{
		/// <summary>
		/// 初始化类的新实例。
		/// </summary>
		public DalvedexException() { }

        /// <summary>
        /// 初始化类的新实例，并且指定描述此异常的错误消息。
        /// </summary>
        /// <param name="message">message:异常中包含的错误消息。</param>
        public DalvedexException(string message) : base(message) { }

        /// <summary>
        /// 初始化类的新实例，并且指定描述此异常的错误消息和导致异常的内部异常的引用。
        /// </summary>
        /// <param name="message">message:异常中包含的错误消息。</param>
        /// <param name="innerException">innerException: 导致当前异常的异常；如果未指定内部异常，则是一个空引用。</param>
        public DalvedexException(string message, Exception innerException) : base(message, innerException) { }
	}
}
