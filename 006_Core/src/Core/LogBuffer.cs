using System;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// The log's memory: keeps the latest lines up to a total number of characters, dropping the
	/// oldest lines once a new one would pass it.
	/// </summary>
	public class LogBuffer
	{
		readonly int _CapacityChars;
		readonly Queue<string> _Lines = new Queue<string>();
		int _Chars;

		public LogBuffer(int capacityChars)
		{
			_CapacityChars = capacityChars;
		}

		public void Append(string line)
		{
			// Logger.WriteLine(object) appends without its lock, so the buffer guards itself.
			lock (_Lines)
			{
				_Lines.Enqueue(line);
				_Chars += line.Length;
				while (_Chars > _CapacityChars && _Lines.Count > 1)
				{
					_Chars -= _Lines.Dequeue().Length;
				}
			}
		}

		public string[] Snapshot
		{
			get
			{
				lock (_Lines)
				{
					return _Lines.ToArray();
				}
			}
		}
	}
}
