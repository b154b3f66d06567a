/*
 * Saves and reads a user's printer-preference row, with the user taken from the JWT through
 * IJwtToken.ExtractUserId instead of the request. CreateOrUpdatePreference overwrites the user's
 * existing row or inserts a new one, and GetPreference returns the row for the same token user.
 */
using DataLayer.Dtos.PrinterPreferencesDtos;
using DataLayer.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using DataLayer.Utils;
using DataLayer.Utils.TokenClaims;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace DataLayer.Repository.PrinterPreferencesRepo
{
    public class PrinterPreferencesRepository : IPrinterPreferencesRepository
    {
        private readonly PrmsDbContext _context;
        private readonly IJwtToken _jwtToken;

        public PrinterPreferencesRepository(
            PrmsDbContext context,
            IJwtToken jwtToken)
        {
            _context = context;
            _jwtToken = jwtToken;
        }

        /// <summary>
        /// Each of the six fields is copied as given, so sending null for a printer or tray clears
        /// what was saved before.
        /// </summary>
        public async Task<ResponseType> CreateOrUpdatePreference(CreatePrinterPreferencesDto dto)
        {
            try
            {
                var userid = _jwtToken.ExtractUserId();

                // Check if preferences already exist for the user
                var existingPreference = await _context.PrinterPreferences
                    .Where(x => x.UserId == userid)
                    .FirstOrDefaultAsync();

                // When several rows match the user, only the first one returned is updated.
                if (existingPreference != null)
                {
                    // Update existing preferences
                    existingPreference.Preference1Printer = dto.Preference1Printer;
                    existingPreference.Preference1Tray = dto.Preference1Tray;
                    existingPreference.Preference2Printer = dto.Preference2Printer;
                    existingPreference.Preference2Tray = dto.Preference2Tray;
                    existingPreference.Preference3Printer = dto.Preference3Printer;
                    existingPreference.Preference3Tray = dto.Preference3Tray;
                    // UpdatedAt is set only on this path; the insert below does not assign it.
                    existingPreference.UpdatedAt = DateTime.UtcNow;

                    // Update marks the entity as modified, so all its properties are written by
                    // SaveChangesAsync.
                    _context.PrinterPreferences.Update(existingPreference);
                    await _context.SaveChangesAsync();

                    // The entity itself is returned as Data, including its fields that the DTO
                    // does not carry.
                    return new ResponseType
                    {
                        StatusCode = 200,
                        Title = "Printer_preference updated successfully.",
                        Data = existingPreference
                    };
                }
                else
                {
                    // Create new preferences if they don't exist
                    var newPreferences = new Models.PrinterPreferences
                    {
                        UserId = userid,
                        Preference1Printer = dto.Preference1Printer,
                        Preference1Tray = dto.Preference1Tray,
                        Preference2Printer = dto.Preference2Printer,
                        Preference2Tray = dto.Preference2Tray,
                        Preference3Printer = dto.Preference3Printer,
                        Preference3Tray = dto.Preference3Tray
                    };

                    _context.PrinterPreferences.Add(newPreferences);
                    await _context.SaveChangesAsync();

                    return new ResponseType
                    {
                        StatusCode = 200,
                        Title = "Printer_preference created successfully.",
                        Data = newPreferences
                    };
                }
            }
            catch (Exception ex)
            {
                return new ResponseType
                {
                    StatusCode = 500,
                    Title = ex.Message
                };
            }
        }


        /// <summary>
        /// Returns 404 when the token user has no row; unlike CreateOrUpdatePreference, exceptions
        /// are rethrown to the caller instead of becoming a 500 ResponseType.
        /// </summary>
        public async Task<ResponseType> GetPreference() 
        {
            try
            {
                // The null-conditional call yields a null userId when _jwtToken is null, and the
                // filter then compares UserId with null.
                Guid? userId = _jwtToken?.ExtractUserId();
                var data = await _context.PrinterPreferences
                    .Where(x => x.UserId == userId)
                    .FirstOrDefaultAsync();
                if (data == null)
                {
                    return new ResponseType
                    {
                        StatusCode = 404,
                        Title = "No printer_preference found with provided id.",
                    };
                }
                else
                {
                    return new ResponseType
                    {
                        StatusCode = 200,
                        Title = "Printer_preference fetched successfully.",
                        Data = data
                    };
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
