/*
 * Renames AutoWrapper's envelope properties: each attribute maps a default name, such as Result,
 * onto the property below it, so responses carry Data, HasError, Info, Error, Detail and
 * StackTrace.
 */
using AutoWrapper;

namespace Com.Brimedor.Models.Response
{

    public class WrapperResponse
    {
        [AutoWrapperPropertyMap("Result")]
        public object Data { get; set; }

        [AutoWrapperPropertyMap("IsError")]
        public object HasError { get; set; }

        [AutoWrapperPropertyMap("Message")]
        public object Info { get; set; }

        [AutoWrapperPropertyMap("StatusCode")]
        public object StatusCode { get; set; }

        [AutoWrapperPropertyMap("ResponseException")]
        public object Error { get; set; }

        [AutoWrapperPropertyMap("ExceptionMessage")]
        public string Detail { get; set; }

        [AutoWrapperPropertyMap("Details")]
        public string StackTrace { get; set; }
    }
}
