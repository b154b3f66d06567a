/*
 * Exposes HTTP endpoints for uploading, fetching, listing, updating and deleting police templates
 * and for removing placeholder coordinates, open only to callers in the organization or staff
 * role. Each action hands its work to IPoliceTemplateService and returns the service result with
 * that result's own StatusCode as the HTTP status. Most actions first read the caller's id from
 * the NameIdentifier claim and pass it to the service. Upload also reads its storage folder from
 * configuration and rejects non-PDF files before the service stores anything.
 */
using System.Security.Claims;
using BusinessLayer.ApiResponses;
using BusinessLayer.Services.StaffServices;
using BusinessLayer.Services.PoliceTempalteServices;
using DataLayer.Dtos.PoliceTemplateDto;
using DataLayer.Utils;
using DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Mvc;

namespace GarsaLia.Controllers;
[Authorize(Roles = "organization,staff")]
[ApiController]
[Route("api/police-templates")]
public class PoliceTemplateController:ControllerBase
{
    private readonly IPoliceTemplateService _policeTemplateService;
    private readonly IConfiguration _configuration;
    private readonly ILogger<PoliceTemplateController> _logger;
    /// <summary>
    /// Built once per controller instance and used only to shape the 400 body in
    /// DeleteTemplateById.
    /// </summary>
    private readonly ApiResponse _apiResponse = new();

    public PoliceTemplateController(ILogger<PoliceTemplateController> logger, IPoliceTemplateService policeTemplateService, IConfiguration configuration)
    {
        _policeTemplateService = policeTemplateService;
        _configuration = configuration;
        _logger = logger;
    }

    /// <summary>
    /// Caps the request body at 524288000 bytes, which is 500 × 1024 × 1024.
    /// </summary>
    [RequestSizeLimit(524288000)]
    [HttpPost]
    public async Task<object> UploadPoliceTemplate([FromForm]CreatePoliceTemplateDto createPoliceTemplateDto, [FromServices] IWebHostEnvironment env)
    {
        ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
        Guid UserId = GetUserIdFromClaimsIdentity(identity!);
        // The IConfiguration indexer gives null when the FilePaths:PoliceTemplates key is absent,
        // and that value is passed on unchanged.
        string filepath = _configuration["FilePaths:PoliceTemplates"];

        // Checked first so a wrong file type ends with 409 and the upload call is never made.
        if (!_policeTemplateService.IsPdfFile(createPoliceTemplateDto.PoliceTemplate))
        {
            return StatusCode(409,new ResponseType
            {
                StatusCode=409,
                Title="Please upload a PDF file."
            });
        }
        var result = await _policeTemplateService.UploadPoliceTemplate(createPoliceTemplateDto, "",filepath, UserId);
        return StatusCode(result.StatusCode, result);
    }

    [HttpGet("{templateId}")]
    public async Task<object> GetTemplateById([FromRoute] Guid templateId)
    {
        ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
        Guid UserId = GetUserIdFromClaimsIdentity(identity!);
        var result = await _policeTemplateService.GetTemplateById(templateId, UserId);
        return StatusCode(result.StatusCode, result);
    }

    /// <summary>
    /// Paging defaults are page 0 with 5 items; all three values go to the service unchanged.
    /// </summary>
    [HttpGet]
    public async Task<object> GetAllTemplates(int pageNo = 0, int pageSize = 5, string? query = null)
    {
        
        ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
        Guid UserId = GetUserIdFromClaimsIdentity(identity!);
        var result = await _policeTemplateService.GetAllTemplates(UserId, pageNo, pageSize, query);
        return StatusCode(result.StatusCode, result);
    }
    
    [HttpDelete("remove-coordinates/{coordinateid}")]
    public async Task<object> DeleteCoordinatesForPlaceHolder([FromRoute] Guid coordinateid)

    {
         // Unlike the other actions, no caller id is read here; the service gets only the
         // coordinate id.
         var result = await _policeTemplateService.DeleteCoordinatesForPlaceHolder(coordinateid);
        return StatusCode(result.StatusCode, result);
    }

    [HttpDelete("{templateId}")]
    public async Task<object> DeleteTemplateById([FromRoute] Guid templateId, string? password)
    {
        // A route value of all zeros still binds as a Guid, so it is caught here and answered with
        // 400 before any service call.
        if (templateId == Guid.Empty)
        {
            return BadRequest(_apiResponse.errorResponse("Tamplate Id Cannot be null", null));
        }
        ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
        Guid UserId = GetUserIdFromClaimsIdentity(identity!);
        // The password comes from the query string and may be null; the service receives it as is.
        var result = await _policeTemplateService.DeleteTemplateById(templateId, password, UserId);
        return StatusCode(result.StatusCode, result);
    }


    /// <summary>
    /// Gives Guid.Empty when the claim is missing or its value does not parse as a Guid, for
    /// example "abc". Callers pass that result on without checking it.
    /// </summary>
    private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
    {
        Claim? idClaim = identity.FindFirst(ClaimTypes.NameIdentifier);
        if (idClaim != null && Guid.TryParse(idClaim.Value, out Guid userId))
        {
            return userId;
        }

        return Guid.Empty;
    }

    [HttpPut("{policeTemplateId}")]
    public async Task<object> UpdatePoliceTemplate(UpdatePoliceTemplateDto updatePoliceTemplateDto)
    {
        var result = await _policeTemplateService.UpdatePoliceTemplate(updatePoliceTemplateDto);
        return StatusCode(result.StatusCode, result);
    }


}
