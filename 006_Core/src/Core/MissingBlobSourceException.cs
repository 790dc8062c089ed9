/*
 * Exception with no message, inner exception or data of its own.
 */
using System;

namespace Core {
    public class MissingBlobSourceException : Exception {
        public MissingBlobSourceException() {
        }
    }
}
