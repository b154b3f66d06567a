/*
 * Entity for a generated dashboard report. It holds a key, a title, report-type text, the
 * generation time and a URL, and links to many User records as its firms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using GarsaLia.Models;

namespace DataLayer.Models
{
	public class DashboardReport
	{
        [Key]
		public Guid Id { get; set; }
		public string? Title { get; set; }
		public string? ReportTypes { get; set; }
        public DateTime GeneratedAt { get; set; }
		public string? URL { get; set; }
		public virtual ICollection<User> Firms { get; set; } = new List<User>();
	}
}
