namespace QrDisplayAndroidFileTray.Model
{
    /// <summary>
    /// The JSON answer of every MyHttpListener page.
    /// </summary>
    public class ApiResponseModel
    {
        public bool status { get; set; }
        public string message { get; set; }
    }
}
