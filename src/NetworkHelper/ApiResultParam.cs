/*
 * Carries one finished call's API name, server response, error info and request object from the
 * connector to ApiConnection.ConnectionCallback.
 */
namespace NetworkHelper
{
	public class ApiResultParam
	{
		public ResponseRoot response;

		public ApiErrorInfo error;

		public ApiRequest apiObject;

		public ApiName apiName;

		public ApiResultParam(ApiName apiName, ResponseRoot response, ApiErrorInfo error, ApiRequest apiObject)
		{
			this.apiName = apiName;
			this.response = response;
			this.error = error;
			this.apiObject = apiObject;
		}
	}
}
