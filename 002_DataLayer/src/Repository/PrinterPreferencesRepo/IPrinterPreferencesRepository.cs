/*
 * Declares how printer preferences are saved, created or updated in one call, and read back.
 */
using DataLayer.Dtos.PrinterPreferencesDtos;
using DataLayer.Utils;

namespace DataLayer.Repository.PrinterPreferencesRepo
{
    public interface IPrinterPreferencesRepository
    {
        Task<ResponseType> CreateOrUpdatePreference(CreatePrinterPreferencesDto dto);
        Task<ResponseType> GetPreference();
    }
}
