/*
 * Describes why a mod upload failed: a kind from the nested enum plus an optional message.
 */
namespace ModFrameworkNs {
    public struct ModUpdateErrorReason {
        public Type ErrorType;
        public string Message;


        public ModUpdateErrorReason(Type errorType) {
            this.ErrorType = errorType;
            this.Message = null;
        }

        public ModUpdateErrorReason(Type errorType, string message) {
            this.ErrorType = errorType;
            this.Message = message;
        }

        /// <summary>
        /// A message alone gives the Unknown kind.
        /// </summary>
        public ModUpdateErrorReason(string message) {
            ErrorType = Type.Unknown;
            this.Message = message;
        }

        public enum Type {
            Unknown,
            OnwerError,

            /// <summary>
            /// Set explicitly to 10 instead of following on from the previous member.
            /// </summary>
            PreivewImageSizeLimitExceeded = 10,
        }
    }
}
