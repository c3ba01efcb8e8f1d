/*
 * Pulls a short readable part out of an error text: a JSON-style "message" value first, then a
 * quoted value after Detail=, otherwise the whole input.
 */
namespace DentalServices.Application
{
    public class ErrorMessageParser : IErrorMessageParser{
        public string GetInfoFromErrorMessage(string msg)
        {
            string[] split_by_quotation_mark = msg.Split('"');
            if (split_by_quotation_mark.Length > 2)
            {
                for (int i = 0; i < split_by_quotation_mark.Length - 2; i++)
                {
                    // Splitting {"message":"Not found"} on quotes gives {, message, :, Not found,
                    // }, so the value sits two segments after the key.
                    if (split_by_quotation_mark[i].Equals("message"))
                    {
                        return split_by_quotation_mark[i + 2];
                    }
                }
            }
            if (split_by_quotation_mark.Length > 1)
            {
                for (int i = 0; i < split_by_quotation_mark.Length - 1; i++)
                {
                    // For Detail="abc" the value is the very next segment.
                    if (split_by_quotation_mark[i].Contains("Detail="))
                    {
                        return split_by_quotation_mark[i + 1];
                    }
                }
                return msg;
            }
            return msg;
        }
    }
}
