/*
 * Holds the status code that the server puts in each reply.
 */
namespace CyleRia.Api
{
    public class Meta
    {
        public int statusCode { get; set; }
    }
}
