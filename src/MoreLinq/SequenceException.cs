using System;
using System.Runtime.Serialization;

namespace MoreLinq
{
    /// <summary>
    /// The exception that is thrown when a sequence operator detects a 
    /// violation of its preconditions.
    /// </summary>

    [ Serializable ]
    public class SequenceException : Exception
    {
        /// <summary>
        /// Used whenever the message passed to the two-argument constructor is null or empty. The
        /// parameterless and one-argument constructors pass null along, so they also end up with
        /// this text.
        /// </summary>
        const string defaultMessage = "Error in sequence.";

        ///<summary>
        /// Constructs a new instance of the <see cref="SequenceException"/>.
        ///</summary>

        public SequenceException() 
            : this(null) {}

        ///<summary>
        /// Constructs a new instance of the <see cref="SequenceException"/>
        /// with a specific message.
        ///</summary>

        public SequenceException(string message) 
            : this(message, null) {}

        ///<summary>
        /// Constructs a new instance of the <see cref="SequenceException"/>
        /// with a specific message and inner exception.
        ///</summary>

        public SequenceException(string message, Exception innerException) :
            base(!string.IsNullOrEmpty(message) ? message : defaultMessage, innerException) {}

        ///<summary>
        /// Constructs a new instance of the <see cref="SequenceException"/>
        /// with serialization information.
        ///</summary>
        
        protected SequenceException(SerializationInfo info, StreamingContext context) :
            base(info, context) {}
    }
}
