// Stands in for Foundation's error types: NSError, NSErrorException, NSException and the
// ObjCException that Xamarin.Mac throws for an Objective-C exception.
using System;

namespace Foundation
{
    public partial class NSError : NSObject
    {
        public static readonly NSString LocalizedDescriptionKey = new NSString("NSLocalizedDescription");
        public NSError(NSString domain, nint code, NSDictionary userInfo = null) { Domain = domain; Code = code; UserInfo = userInfo ?? new NSDictionary(); }
        public string Domain { get; }
        public nint Code { get; }
        public NSDictionary UserInfo { get; }
        public string LocalizedDescription => UserInfo.ObjectForKey(LocalizedDescriptionKey)?.ToString() ?? $"The operation couldn’t be completed. ({Domain} error {Code}.)";
        public string Description => $"Error Domain={Domain} Code={Code} \"{LocalizedDescription}\"";
        public override string ToString() => Description;
    }

    public partial class NSErrorException : Exception
    {
        public NSErrorException(NSError error) : base(error.LocalizedDescription) { Error = error; }
        public NSError Error { get; }
        public nint Code => Error.Code;
        public string Domain => Error.Domain;
    }

    public partial class NSException : NSObject
    {
        /// <summary>
        /// CallStackSymbols here holds the managed stack trace at construction, split into lines,
        /// unlike Foundation, whose call stack symbols are native frames recorded when the
        /// exception is raised.
        /// </summary>
        public NSException(string name, string reason) { Name = name; Reason = reason; CallStackSymbols = Environment.StackTrace.Split('\n'); }
        public string Name { get; }
        public string Reason { get; }
        public string[] CallStackSymbols { get; }
        public override string ToString() => $"{Name}: {Reason}";
    }

    public partial class ObjCException : Exception
    {
        public ObjCException(NSException exception) : base(exception.Reason) { NSException = exception; }
        public NSException NSException { get; }
        public string Name => NSException.Name;
        public string Reason => NSException.Reason;
    }
}
