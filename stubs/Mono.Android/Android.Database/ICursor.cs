// Stand-in for Android.Database.ICursor: rows of a query, read one at a time.
using System;
using Android.Runtime;

namespace Android.Database
{
    /// <summary>
    /// Declares fewer members than Android's Cursor, which also has, for example, GetType(int) and
    /// GetExtras.
    /// </summary>
    public interface ICursor : IJavaObject
    {
        int Count { get; }
        int Position { get; }
        int ColumnCount { get; }
        bool IsClosed { get; }
        bool IsAfterLast { get; }
        bool IsBeforeFirst { get; }
        bool MoveToFirst();
        bool MoveToLast();
        bool MoveToNext();
        bool MoveToPrevious();
        bool MoveToPosition(int position);
        bool Move(int offset);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetColumnName(int columnIndex);
        string[] GetColumnNames();
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        short GetShort(int columnIndex);
        float GetFloat(int columnIndex);
        double GetDouble(int columnIndex);
        byte[] GetBlob(int columnIndex);
        bool IsNull(int columnIndex);
        void Close();
        void RegisterContentObserver(ContentObserver observer);
        void UnregisterContentObserver(ContentObserver observer);
        void SetNotificationUri(Android.Content.ContentResolver cr, Android.Net.Uri uri);
    }
}
