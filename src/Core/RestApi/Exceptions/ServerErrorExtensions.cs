/*
 * Maps each ServerError value to two renderings: a text description prefixed with a pdsmq code,
 * and the HTTP status code for that error. Both extension methods switch over the same set of
 * named values, so a value added to ServerError needs a case in each, or it falls to the default
 * branch and throws. ServerError.None is rejected by both, as is any value without a case, such as
 * an integer cast to the enum.
 */
using IXVEVO.PdsmqOldManaged.Properties;
using System;
using System.Net;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions
{
    /// <summary>
    /// Internal and static, so these helpers serve only this assembly and are called as
    /// serverError.GetDescription() or serverError.GetStatusCode().
    /// </summary>
    internal static class ServerErrorExtensions
    {
        /// <summary>
        /// Convert the enumerated type value to its description.
        /// </summary>
        /// <param name="serverError">The type value that represents the ServerError.</param>
        /// <returns>Returns a string that represents the server error.</returns>
        internal static string GetDescription(this ServerError serverError)
        {
            // Codes group by range: 001 and 002 cover routing, 100 to 113 cover the request, token
            // and account, and 900 to 906 cover the subsystem; e.g. ObjectAlreadyExists returns
            // "(pdsmq:104) Object already exists".
            switch (serverError)
            {
                case ServerError.Unimplemented: return "(pdsmq:001) Not Implemented";
                case ServerError.RouteNotFound: return "(pdsmq:002) Route Not Found";
                case ServerError.TokenMissing: return "(pdsmq:100) Token required for authentication";
                case ServerError.TokenError: return "(pdsmq:101) Error processing token";
                case ServerError.PostBodyError: return "(pdsmq:102) POST body does not exist or is not properly formatted";
                case ServerError.NameInvalid: return "(pdsmq:103) Invalid Name";
                case ServerError.ObjectAlreadyExists: return "(pdsmq:104) Object already exists";
                case ServerError.ProjectIdNotFound: return "(pdsmq:105) Project ID Not found";
                case ServerError.QueueNameNotFound: return "(pdsmq:106) Queue Name Not found";
                case ServerError.MessageIdInvalid: return "(pdsmq:107) Invalid message ID";
                case ServerError.MessageEmpty: return "(pdsmq:108) No message bodies to post";
                case ServerError.SizeLimitExceeded: return "(pdsmq:109) Exceeded the message batch size limit";
                case ServerError.UnknownExceptionError: return "(pdsmq:110) PDS caught an exception";
                case ServerError.AccountError: return "(pdsmq:111) Account error";
                case ServerError.AccessDenied: return "(pdsmq:112) Access denied";
                case ServerError.InvalidParameters: return "(pdsmq:113) Invalid parameters";
                case ServerError.SubsystemError: return "(pdsmq:900) Internal subsystem error";
                case ServerError.SubsystemCreationError: return "(pdsmq:901) Error creating object";
                case ServerError.SubsystemDeletionError: return "(pdsmq:902) Error deleting object";
                case ServerError.SubsystemInvalidMessage: return "(pdsmq:903) Invalid message";
                case ServerError.SubsystemMessageMismatch: return "(pdsmq:904) Message contains mismatched information";
                case ServerError.SubsystemApiError: return "(pdsmq:905) Internal API error";
                case ServerError.SubsystemUpdateError: return "(pdsmq:906) Error updating object";

                // Should never happen, but needed to avoid compiler warning
                case ServerError.None:
                // None shares the default branch, so it throws ArgumentOutOfRangeException with a
                // message formatted from a resource string and the offending value, rather than
                // returning text.
                default: throw new ArgumentOutOfRangeException(nameof(serverError),
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, serverError));
            }
        }

        /// <summary>
        /// Convert the enumerated type value to System.Net.HttpStatusCode.
        /// </summary>
        /// <param name="serverError">The type value that represents the ServerError.</param>
        /// <returns>Returns the HttpStatusCode representation of the server error</returns>
        internal static HttpStatusCode GetStatusCode(this ServerError serverError)
        {
            // Several errors share a status: TokenMissing, TokenError and AccessDenied give 401,
            // RouteNotFound, ProjectIdNotFound and QueueNameNotFound give 404, and every value not
            // named elsewhere gives 400; e.g. ObjectAlreadyExists maps to 409 Conflict, matching
            // its 104 description.
            switch (serverError)
            {
                // Unimplemented is the only value mapped to a 5xx status, 501.
                case ServerError.Unimplemented: return HttpStatusCode.NotImplemented;
                case ServerError.RouteNotFound: return HttpStatusCode.NotFound;
                case ServerError.TokenMissing: return HttpStatusCode.Unauthorized;
                case ServerError.TokenError: return HttpStatusCode.Unauthorized;
                // PostBodyError is the only value mapped to 406 Not Acceptable rather than 400.
                case ServerError.PostBodyError: return HttpStatusCode.NotAcceptable;
                case ServerError.NameInvalid: return HttpStatusCode.BadRequest;
                case ServerError.ObjectAlreadyExists: return HttpStatusCode.Conflict;
                case ServerError.ProjectIdNotFound: return HttpStatusCode.NotFound;
                case ServerError.QueueNameNotFound: return HttpStatusCode.NotFound;
                case ServerError.MessageIdInvalid: return HttpStatusCode.BadRequest;
                case ServerError.MessageEmpty: return HttpStatusCode.BadRequest;
                case ServerError.SizeLimitExceeded: return HttpStatusCode.BadRequest;
                case ServerError.UnknownExceptionError: return HttpStatusCode.BadRequest;
                case ServerError.AccountError: return HttpStatusCode.BadRequest;
                case ServerError.AccessDenied: return HttpStatusCode.Unauthorized;
                case ServerError.InvalidParameters: return HttpStatusCode.BadRequest;
                // All seven subsystem errors, 900 to 906, map to 400 just like request errors, so
                // the status alone does not tell them apart; the description code does.
                case ServerError.SubsystemError: return HttpStatusCode.BadRequest;
                case ServerError.SubsystemCreationError: return HttpStatusCode.BadRequest;
                case ServerError.SubsystemDeletionError: return HttpStatusCode.BadRequest;
                case ServerError.SubsystemInvalidMessage: return HttpStatusCode.BadRequest;
                case ServerError.SubsystemMessageMismatch: return HttpStatusCode.BadRequest;
                case ServerError.SubsystemApiError: return HttpStatusCode.BadRequest;
                case ServerError.SubsystemUpdateError: return HttpStatusCode.BadRequest;

                // Should never happen, but needed to avoid compiler warning
                case ServerError.None:
                // As in GetDescription, None and any unlisted value throw instead of returning a
                // status.
                default: throw new ArgumentOutOfRangeException(nameof(serverError),
                        string.Format(Resources.InternalErrorUnrecognizedValueArg1, serverError));
            }
        }
    }
}
