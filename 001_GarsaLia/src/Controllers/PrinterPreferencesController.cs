/*
 * Stores and returns printer preferences under api/printer-preferences for users in either the
 * organization or the staff role. A POST saves the preference and a GET reads it. Both actions
 * hand straight to the injected repository and turn its ResponseType into the HTTP reply, with its
 * StatusCode as the status and the whole object as the body.
 */
using DataLayer.Dtos.PrinterPreferencesDtos;
using DataLayer.Repository.PrinterPreferencesRepo;
using DataLayer.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/printer-preferences")]
    public class PrinterPreferencesController : ControllerBase
    {
        private readonly IPrinterPreferencesRepository _printerPreferencesRepository;

        public PrinterPreferencesController(IPrinterPreferencesRepository printerPreferencesRepository)
        {
            _printerPreferencesRepository = printerPreferencesRepository;
        }

        [HttpPost]
        public async Task<dynamic> CreateOrUpdatePreference(CreatePrinterPreferencesDto dto)
        {
            // No user id is read from claims here; the DTO is passed to the repository unchanged.
            ResponseType response = await _printerPreferencesRepository.CreateOrUpdatePreference(dto);
            return StatusCode(response.StatusCode, response);
        }

        [HttpGet]
        public async Task<dynamic> GetPreference()
        {
            ResponseType response = await _printerPreferencesRepository.GetPreference();
            return StatusCode(response.StatusCode, response);
        }

    }
}
