/*
 * Collects error texts as string constants in one place, so callers share the same wording for
 * failures in card connection, PC/SC setup, reader listing, authentication, secret-code
 * verification, file and field lookup, session state and unknown codes.
 */
namespace RentaRa.WICReader
{
    /// <summary>
    /// Static and internal, so these texts are read as ErrorMessages.NAME only from within this
    /// assembly.
    /// </summary>
    internal static class ErrorMessages
    {
        public const string ERROR_CONNECT = "Error connecting to the card.";
        public const string ERROR_INIT_AUTH = "Error initializing authentication provider.";
        public const string ERROR_LIST_READERS = "Error trying to list attached readers.";
        public const string ERROR_LISTEN_READER = "Error listening to reader.";
        public const string ERROR_NO_READERS_ATTACHED = "No readers attached.";
        public const string ERROR_PARENT_NOT_SELECTED = "The parent of the file was not selected.";
        public const string ERROR_PCSC_LAYER = "Error initializing PC/SC.";
        public const string ERROR_VERIFY = "Secret code verification failed.";
        public const string FIELD_NOT_FOUND = "Field not found";
        public const string FILE_NOT_FOUND = "File not found";
        public const string INCORRECT_FILE_TYPE = "Incorrect file type";
        public const string INVALID_INPUT_DATA_BLOCK = "Invalid Input data block value.";
        public const string NO_EF_SELECTED = "No elementary file selected";
        public const string NO_SESSION_OPENED = "No session opened";
        public const string NOT_IMPLEMENTED = "Not implemented";
        public const string UNKNOWN_CODE = "Unknown code";
    }
}
