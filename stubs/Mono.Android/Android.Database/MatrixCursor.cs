// Stand-in for Android.Database.AbstractCursor and MatrixCursor: a cursor over rows kept in
// memory (MatrixCursor takes them with AddRow; a query result fills one too).
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;

namespace Android.Database
{
    public abstract class AbstractCursor : Java.Lang.Object, ICursor
    {
        readonly List<ContentObserver> _Observers = new List<ContentObserver>();

        protected AbstractCursor() { Position = -1; }

        protected AbstractCursor(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Position = -1; }

        public abstract int Count { get; }
        public abstract string[] GetColumnNames();
        protected abstract object Value(int columnIndex);

        // The value as kept (a blob as its bytes), for the host's printing.
        internal object RawValue(int columnIndex) => Value(columnIndex);

        public int Position { get; private set; }
        public int ColumnCount => GetColumnNames().Length;
        public bool IsClosed { get; private set; }
        public bool IsAfterLast => Count == 0 || Position >= Count;
        public bool IsBeforeFirst => Count == 0 || Position < 0;

        public bool MoveToPosition(int position)
        {
            if (position >= Count)
            {
                Position = Count;
                return false;
            }
            if (position < 0)
            {
                Position = -1;
                return false;
            }
            Position = position;
            return true;
        }

        public bool Move(int offset) => MoveToPosition(Position + offset);
        public bool MoveToFirst() => MoveToPosition(0);
        public bool MoveToLast() => MoveToPosition(Count - 1);
        public bool MoveToNext() => MoveToPosition(Position + 1);
        public bool MoveToPrevious() => MoveToPosition(Position - 1);

        public int GetColumnIndex(string columnName)
        {
            var names = GetColumnNames();
            var dot = columnName?.LastIndexOf('.') ?? -1;
            if (dot >= 0)
                columnName = columnName.Substring(dot + 1);
            for (var i = 0; i < names.Length; i++)
                if (string.Equals(names[i], columnName, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            var i = GetColumnIndex(columnName);
            if (i < 0)
                throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
            return i;
        }

        public string GetColumnName(int columnIndex) => GetColumnNames()[columnIndex];

        public string GetString(int columnIndex)
        {
            var v = Value(columnIndex);
            // A blob is decoded as UTF-8 text here; Android's MatrixCursor gives the array's
            // toString instead.
            return v == null ? null : v is byte[] b ? System.Text.Encoding.UTF8.GetString(b) : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        T Number<T>(int columnIndex, Func<string, T> parse, T zero)
        {
            var v = Value(columnIndex);
            if (v == null)
                return zero;
            if (v is string s)
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? parse(s) : zero;
            return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        public int GetInt(int columnIndex) => Number(columnIndex, s => (int)double.Parse(s, CultureInfo.InvariantCulture), 0);
        public long GetLong(int columnIndex) => Number(columnIndex, s => (long)double.Parse(s, CultureInfo.InvariantCulture), 0L);
        public short GetShort(int columnIndex) => Number(columnIndex, s => (short)double.Parse(s, CultureInfo.InvariantCulture), (short)0);
        public float GetFloat(int columnIndex) => Number(columnIndex, s => float.Parse(s, CultureInfo.InvariantCulture), 0f);
        public double GetDouble(int columnIndex) => Number(columnIndex, s => double.Parse(s, CultureInfo.InvariantCulture), 0d);
        /// <summary>
        /// Text is turned into UTF-8 bytes here; Android's MatrixCursor casts the value and throws
        /// ClassCastException when it is not a blob.
        /// </summary>
        public byte[] GetBlob(int columnIndex) => Value(columnIndex) is byte[] b ? b : (Value(columnIndex) is string s ? System.Text.Encoding.UTF8.GetBytes(s) : null);
        public bool IsNull(int columnIndex) => Value(columnIndex) == null;

        public void Close() => IsClosed = true;

        public void RegisterContentObserver(ContentObserver observer)
        {
            if (observer != null)
                _Observers.Add(observer);
        }

        public void UnregisterContentObserver(ContentObserver observer) => _Observers.Remove(observer);

        public Android.Net.Uri NotificationUri { get; private set; }

        /// <summary>
        /// The resolver is ignored and nothing is registered with it, so registered observers are
        /// never told of changes, unlike Android.
        /// </summary>
        public void SetNotificationUri(Android.Content.ContentResolver cr, Android.Net.Uri uri) => NotificationUri = uri;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }

    public class MatrixCursor : AbstractCursor
    {
        readonly string[] _Columns;
        readonly List<object[]> _Rows = new List<object[]>();

        public MatrixCursor(string[] columnNames) { _Columns = columnNames ?? new string[0]; }

        public MatrixCursor(string[] columnNames, int initialCapacity) : this(columnNames) { }

        public override int Count => _Rows.Count;

        public override string[] GetColumnNames() => _Columns;

        protected override object Value(int columnIndex)
        {
            if (Position < 0 || Position >= _Rows.Count)
                throw new CursorIndexOutOfBoundsException(Position, _Rows.Count);
            var row = _Rows[Position];
            // A column index out of range gives null here; Android throws
            // CursorIndexOutOfBoundsException.
            return columnIndex >= 0 && columnIndex < row.Length ? Unbox(row[columnIndex]) : null;
        }

        static object Unbox(object v) => v is Java.Lang.Object o && !(v is Java.Lang.String) ? o.ToString() : v is Java.Lang.String js ? js.ToString() : v;

        public void AddRow(Java.Lang.Object[] columnValues) => AddRow((object[])columnValues);

        public void AddRow(object[] columnValues)
        {
            var row = new object[_Columns.Length];
            // A row of the wrong length is padded with nulls or cut short; Android's MatrixCursor
            // throws IllegalArgumentException.
            if (columnValues != null)
                Array.Copy(columnValues, row, Math.Min(row.Length, columnValues.Length));
            _Rows.Add(row);
        }

        public void AddRow(System.Collections.Generic.IEnumerable<Java.Lang.Object> columnValues) => AddRow(new List<Java.Lang.Object>(columnValues).ToArray());
    }

    public class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
    {
        public CursorIndexOutOfBoundsException(int index, int size) : base("Index " + index + " requested, with a size of " + size) { }
    }
}
