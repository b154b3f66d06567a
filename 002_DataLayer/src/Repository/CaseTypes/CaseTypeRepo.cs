/*
 * Reads every case type through the database context and wraps the outcome in a ResponseType:
 * status 200 with the rows as Data, or an error code with a title.
 */
using DataLayer.Utils.TokenClaims;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;


using DataLayer.Utils;

namespace DataLayer.Repository.CaseTypes
{
    /// <summary>
    /// Both dependencies come in through the primary constructor and are kept in readonly fields.
    /// </summary>
    public class CaseTypeRepo(PrmsDbContext dbContext, IJwtToken jwtToken) : ICaseTypeRepo
    {
        private readonly IJwtToken _jwtToken = jwtToken;
        private readonly PrmsDbContext _dbContext = dbContext;

        public async Task<ResponseType> GetAllCaseTypes()
        {
            try
            {
                // Loads the whole CaseTypes table in one query, with no filter or paging.
                var caseTypes = await _dbContext.CaseTypes.ToListAsync();
                if( caseTypes == null)
                {
                    return new ResponseType
                    {
                        StatusCode = 404,
                        Title = "No case types found!"
                    };
                }

                return new ResponseType
                {
                    StatusCode = 200,
                    Title = "Case types fetched successfully.",
                     Data = caseTypes  
                };
            }
            catch (Exception ex)
            {
                // Any exception from the query is caught here and returned as a 500 whose Title
                // holds the exception message, so callers never see it thrown.
                return new ResponseType
                {
                    StatusCode = 500,
                    Title = ex.Message
                };
            }
        }

    }
}
