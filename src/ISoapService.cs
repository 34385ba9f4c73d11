/*
 * Contract for an asynchronous login check that hands back a database and login ID by reference.
 */
namespace IxriRex
{
    public interface ISoapService
    {
        Task<bool> GetLoginCredentials(string loginame, string pwd, ref string database, ref int intLoginID);
    }
}
