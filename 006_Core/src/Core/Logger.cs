/*
 * Collects timestamped log lines in a bounded in-memory buffer that LogText joins into one
 * newline-separated string; the format overload is serialized by a single lock.
 */
using System;

namespace Core
{
	public static class Logger
	{
		static readonly Core.LogBuffer _LogBuffer = new Core.LogBuffer(1024 * 128); //128k characters (256 KB) max

		public static string LogText
		{
			get
			{
				return String.Join("\n", _LogBuffer.Snapshot);
			}
		}

		static object _LogLock = new object();

		public static void WriteLine(string format, params object[] args)
		{
			lock (_LogLock)
			{
				try
				{
					// With no arguments the text is stored as is, so braces in a plain message are
					// not parsed as format items.
					if (args.Length == 0)
					{
						format = String.Format("{0}: {1}", DateTime.Now, format);
						_LogBuffer.Append(format);
					}
					else
					{
						var s = String.Format(format, args);
						s = String.Format("{0}: {1}", DateTime.Now, s);
						_LogBuffer.Append(s);
					}
				}
				catch (Exception)
				{
					// A bad format string, or a null args array, ends up here and records the raw
					// format instead.
					_LogBuffer.Append(String.Format("Fatal logger error {0}", format));
				}
			}
		}

		/// <summary>
		/// An informational line, logged as WriteLine logs it.
		/// </summary>
		public static void Info(string format, params object[] args)
		{
			WriteLine(format, args);
		}

		/// <summary>
		/// A line for debugging, logged as WriteLine logs it.
		/// </summary>
		public static void DebugInfo(string format, params object[] args)
		{
			WriteLine(format, args);
		}

		public static void WriteLine(object o)
		{
			try
			{
				// This overload takes no lock, adds no timestamp and also echoes to the console.
				_LogBuffer.Append(o.ToString());
				Console.WriteLine(o);
			}
			catch (Exception)
			{
				_LogBuffer.Append(String.Format("Fatal logger error"));
			}
		}
	}
}
