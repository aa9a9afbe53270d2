/*
 * Result holder carrying a success flag, numeric code, content and error message.
 */
namespace PRIDAZO.WSControlVentas
{
    public class Response
    {
        public bool IsSuccessful { get; set; }
        public int CodeResponse { get; set; }
        public string Content { get; set; }
        public string ErrorMessage { get; set; }
    }
}
