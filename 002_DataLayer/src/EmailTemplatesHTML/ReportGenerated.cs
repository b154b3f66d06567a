/*
 * Builds an HTML message announcing that a report has been generated. A fixed document, styled
 * with embedded and inline CSS, holds four placeholders in a details table. The single method
 * HTML-encodes each caller value, substitutes it for its placeholder and returns the finished
 * markup as a string. No state is kept between calls, so calls can happen in any order and each
 * one builds a fresh string.
 */
namespace DataLayer.EmailTemplatesHTML
{
    /// <summary>
    /// Static and without fields, so no instance is needed and the output depends only on the four
    /// arguments passed in.
    /// </summary>
    public static class ReportGenerated
    {
        /// <summary>
        /// Writes the four arguments into the Report Title, Firm Name, Report Type and Generated At
        /// rows, in that order. Every argument is taken as text: GeneratedAt is neither parsed nor
        /// formatted, so the caller decides how the time looks. Each value is HTML-encoded first,
        /// so markup characters show literally; for example a firm name of A &amp; B &lt;Ltd&gt; is
        /// written as A &amp;amp; B &amp;lt;Ltd&amp;gt;. A null or empty argument leaves its cell
        /// empty, because the encoder returns it unchanged and Replace treats a null replacement as
        /// removal.
        /// </summary>
        public static string EmailTemplate(string ReportTitle, string FirmName, string ReportType, string GeneratedAt)
        {
            // The template is a verbatim, non-interpolated string, so each doubled quote becomes
            // one quote: content: "", ""; is emitted as content: ", "; and """" as "". Braces stay
            // plain text, so each {{Name}} placeholder, present once in the markup, survives until
            // the Replace chain swaps it. A renamed placeholder must change in both places, or it
            // reaches the reader unchanged. Below 640px padding and font sizes shrink; below 500px
            // rows, labels and values become full-width inline blocks, stacking each label above
            // its value. Images and footer contact details are fixed.
            return @"
<!DOCTYPE html>
<html lang=""en"">
<head>
    <meta charset=""UTF-8"">
    <meta name=""viewport"" content=""width=device-width, initial-scale=1.0"">
    <title>Report Generated</title>
    <style>
        body {
            font-family: 'Segoe UI', Tahoma, Geneva, Verdana, sans-serif;
            line-height: 1.6;
            color: #333;
            margin: 0;
            padding: 20px;
            background-color: #f5f5f5;
        }
        
        .container {
            max-width: 600px;
            margin: 0 auto;
            padding: 30px;
            background-color: #fff;
            border-radius: 8px;
            box-shadow: 0 2px 10px rgba(0,0,0,0.1);
        }
        
        h1 {
            color: #2c3e50;
            text-align: center;
            margin-bottom: 10px;
            font-size: 28px;
        }
        
        h2 {
            color: #666;
            text-align: center;
            font-weight: normal;
            margin: 0 0 30px 0;
            font-size: 18px;
        }
        
        .report-details {
            margin: 25px 0;
            padding: 20px 0;
            border-top: 1px solid #eee;
            border-bottom: 1px solid #eee;
            width: 100%;
            border-collapse: collapse;
        }
        
        .detail-item {
            margin-bottom: 18px;
            padding: 0 15px;
        }
        
        .detail-label {
            font-weight: 600;
            color: #2c3e50;
            margin-bottom: 5px;
            font-size: 15px;
            text-align: left;
            width: 40%;
            padding: 8px 0;
        }
        
        .detail-value {
            color: #444;
            font-size: 15px;
            padding: 8px 0;
            text-align: right;
        }
        
        .footer {
            text-align: center;
            margin-top: 30px;
            color: #666;
            font-size: 14px;
            line-height: 1.5;
        }
        
        .contact {
            margin-top: 15px;
        }
        
        .contact a {
            color: #3498db;
            text-decoration: none;
        }
        
        .btn {
            display: block;
            width: 220px;
            margin: 30px auto;
            padding: 14px;
            background-color: #3498db;
            color: white;
            text-align: center;
            text-decoration: none;
            border-radius: 6px;
            font-weight: 600;
            font-size: 15px;
        }
        
        @media (max-width: 640px) {
            .container {
                padding: 20px;
            }
            
            h1 {
                font-size: 24px;
            }
            
            h2 {
                font-size: 16px;
            }
            
            .btn {
                width: 100%;
                padding: 12px;
            }
            
            .detail-item {
                padding: 0 10px;
            }
            
            .report-details {
                width: 100%;
                border-collapse: collapse;
                margin: 20px 0;
            }
            .detail-item {
                border-bottom: 1px solid #eee;
            }
            .detail-label {
                padding: 8px 0;
                font-weight: bold;
                text-align: left;
                width: 30%;
            }
            .detail-value {
                padding: 8px 0;
                text-align: right;
            }
        }

        @media only screen and (max-width: 500px) {
            .report-details{
                max-width: 100%;
            }
            .report-details, 
            .detail-item, 
            .detail-label, 
            .detail-value {
              display: inline-block;       /* Allows text to wrap */
              white-space: normal;         /* Override default nowrap */
              text-align: left;            /* Better for stacked layout */
              word-break: break-word;      /* Break long words if needed */
              float: none !important;      /* Remove float on mobile */
              width: 100%;                 /* Full width for wrapping */
              padding-top: 0;              /* Reduce spacing */
            }
            /* Add visual separation between items */
            .detail-value::after {
              content: "", "";
              display: inline;
            }
            .detail-value:last-child::after {
              content: """";
            }
    
            .detail-label {
              padding-bottom: 2px;
              font-size: 0.9em;
              color: #666;
            }
    
            .detail-value {
              padding-top: 0;
              padding-bottom: 12px;
            }
    
            .detail-item {
              border-bottom: 1px solid #f0f0f0;
              padding: 8px 0;
            }
            .contact span{
                display: block;
            }
        }
    </style>
</head>
<body>
    <div class=""container"">
        <div style=""text-align: center;"">
            <img src=""https://cdn.brightfield.example/new-mail-icons/logo.png"" alt=""Company Logo"">
        </div>
        <div style=""background-color: #1F698E;color:#fff; margin: 0 2em;text-align: center;border-radius: 5px;"">
            <p style=""color: #fff;font-size: 28px;"">Report Generated</p>
        </div>
        <div style=""text-align: center;"">
            <img src=""https://cdn.brightfield.example/new-mail-icons/report-generated.png"" alt=""Report Generated Logo"">
        </div>
        <div style=""font-weight: bold; text-align: left;"">
          <h2 style=""margin: 0; font-size: 24px; font-weight: inherit; text-align: inherit;"">Your report has been generated</h2>
        </div>
        
        <table class=""report-details"">
            <tr class=""detail-item"">
                <td class=""detail-label"">Report Title</td>
                <td class=""detail-value"">{{ReportTitle}}</td>
            </tr>
            <tr class=""detail-item"">
                <td class=""detail-label"">Firm Name</td>
                <td class=""detail-value"">{{FirmName}}</td>
            </tr>
            <tr class=""detail-item"">
                <td class=""detail-label"">Report Type</td>
                <td class=""detail-value"">{{ReportType}}</td>
            </tr>
            <tr class=""detail-item"">
                <td class=""detail-label"">Generated At</td>
                <td class=""detail-value"">{{GeneratedAt}}</td>
            </tr>
        </table>
        
        <p style=""font-size: 15px;"">Please log in to your account to access and download the generated report.</p>
        
        <div class=""footer"">
            <div>Powered by <span style=""color: #1F698E;"">Brightfield Systems</span></div>
            <div class=""contact"">
                <span style='margin-right: 28px !important;'>
                    <a href='#' class='social-icon'>
                        <img width='10' height='10' src='https://cdn.brightfield.example/new-mail-icons/phone.png'>
                        (555)010-0100
                    </a>
                </span>
                <span style='margin-right: 28px !important;'>
                    <a href='#' class='social-icon'>
                        <img width='10' height='10' src='https://cdn.brightfield.example/new-mail-icons/at.png'>
                        sales@brightfield.example
                    </a>
                </span>
                <span style='margin-right: 28px !important;'>
                    <a href='#' class='social-icon'>
                        <img width='10' height='10' src='https://cdn.brightfield.example/new-mail-icons/mail.png'>
                        app_support@brightfield.example
                    </a>
                </span>
            </div>
        </div>
    </div>
</body>
</html>
".Replace("{{ReportTitle}}", System.Net.WebUtility.HtmlEncode(ReportTitle))
                      .Replace("{{FirmName}}", System.Net.WebUtility.HtmlEncode(FirmName))
                      .Replace("{{ReportType}}", System.Net.WebUtility.HtmlEncode(ReportType))
                      .Replace("{{GeneratedAt}}", System.Net.WebUtility.HtmlEncode(GeneratedAt));
        }
    }
}
