/*
 * Request body holding up to three ranked printer-and-tray pairs for one user.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.PrinterPreferencesDtos
{
    public class CreatePrinterPreferencesDto
    {
        public Guid? UserId { get; set; }

        /// <summary>
        /// Only the first printer must be supplied and non-empty; every tray and each later pair
        /// may stay null.
        /// </summary>
        [Required]
        public string? Preference1Printer { get; set; }
        public string? Preference1Tray { get; set; }

        public string? Preference2Printer { get; set; }
        public string? Preference2Tray { get; set; }

        public string? Preference3Printer { get; set; }
        public string? Preference3Tray { get; set; }

    }
}
