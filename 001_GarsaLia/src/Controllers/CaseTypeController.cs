/*
 * Returns every case type to the organization and staff roles by calling the case-type repository
 * directly, with no service layer in between. Repository results pass through with their own
 * status code, and any exception becomes a 500.
 */
using DataLayer.Repository.CaseTypes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/case-types")]
    public class CaseTypeController: ControllerBase
    {
        private readonly ICaseTypeRepo _caseTypeRepo;

        public CaseTypeController(ICaseTypeRepo caseTypeRepo)
        {
            _caseTypeRepo = caseTypeRepo;
        }

        [HttpGet]

        public async Task<object> GetAllCaseTypes()
        {
            try
            {
                var result = await _caseTypeRepo.GetAllCaseTypes();
                return  StatusCode(result.StatusCode, result);
            }
            catch(Exception ex)
            {
                // The error body is an anonymous object with statusCode and description, not the
                // ResponseType with Title used by the other controllers.
                return StatusCode(StatusCodes.Status500InternalServerError, new {statusCode = 500, description = ex.Message});
            }

        }
    }
}
