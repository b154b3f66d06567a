/*
 * Contract for reading all case types as one ResponseType.
 */
using DataLayer.Utils;

namespace DataLayer.Repository.CaseTypes
{
    public interface ICaseTypeRepo
    {
        Task<ResponseType> GetAllCaseTypes();
    }
}
