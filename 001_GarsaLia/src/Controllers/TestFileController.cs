/*
 * Groups several endpoints under /api: an object-storage upload, Stripe customer and payment
 * creation, an email send and a plain text check. The upload and Stripe actions require the
 * organization or staff role, while sendEmail and test are open to anyone through
 * [AllowAnonymous]. Besides the injected object storage service, the constructor builds its own S3
 * client for an S3-compatible endpoint.
 */
using Amazon.S3;
using Amazon.S3.Model;
using AutoMapper;
using DataLayer.Contracts;
using DataLayer.Dtos.TestFileDto;
using DataLayer.EmailConfigurations;
using DataLayer.EmailTemplatesHTML;
using DataLayer.Models.Stripe;
using DataLayer.Utils.ObjectStorage;
using GarsaLia.Models.PrmsPrmsDbContext;
using Hangfire;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;


namespace GarsaLia.Controllers;

[Authorize(Roles = "organization,staff")]
[ApiController]
[Route("/api")]
public class TestFileController : ControllerBase
{
    private readonly AmazonS3Config _config;
    private readonly AmazonS3Client _client;
    private readonly PrmsDbContext _dbContext;
    private readonly IEmailServices _emailServices;
    private readonly IConfiguration _configurations;
    private readonly IStripeAppService _stripeService;
    private readonly IObjectStorageService _objectStorageService;
    private readonly string _bucketName = "garsalia-bucket";
    private readonly string _accessKey = "YOUR_ACCESS_KEY";
    private readonly string _secretKey = "YOUR_SECRET_KEY";

    public TestFileController(IObjectStorageService objectStorageService, PrmsDbContext context,IStripeAppService stripeService ,IEmailServices emailServices,
        IConfiguration configurations)
    {
        _objectStorageService = objectStorageService;
        // ForcePathStyle puts the bucket name in the URL path instead of the host name, and
        // DisableHostPrefixInjection stops the SDK from adding prefixes to the host.
        _config = new AmazonS3Config { ServiceURL = "https://eu2.contabostorage.com", DisableHostPrefixInjection = true, ForcePathStyle = true };
        _client = new AmazonS3Client(_accessKey, _secretKey, _config);
        _dbContext = context;
        _stripeService = stripeService;
        _emailServices = emailServices;
        _configurations = configurations;
    }

    /// <summary>
    /// The leading slash makes this route absolute, so it is served at /test-files, not
    /// /api/test-files.
    /// </summary>
    [HttpPost("/test-files")]
    public async Task<IActionResult> PostBuckets([FromForm] TestFileDto testFileDto)
    {
        // response is dynamic, so StatusCode is looked up at run time; if the returned object has
        // no such property, the next line throws.
        dynamic response = await _objectStorageService.CreateObject(testFileDto.FileName, testFileDto.File, "");
        return StatusCode(response.StatusCode, response);
    }

    [HttpPost]
    [Route("create-customer")]
    public async Task<ActionResult<StripeCustomer>> AddStripeCustomer([FromBody] AddStripeCustomer customer, CancellationToken cancellationToken)
    {
        // The status is always 200 whatever customer object comes back; the payment action below
        // works the same way.
        var stripeCustomer = await _stripeService.AddStripeCustomerAsync(customer, cancellationToken);
        return StatusCode(200, stripeCustomer);

    }
    [HttpPost]
    [Route("payment/add")]
    public async Task<ActionResult<StripePayment>> AddStripePayment([FromBody] AddStripePayment payment, CancellationToken ct)
    {
        var stripePayment = await _stripeService.AddStripePaymentAsync(payment, ct);
        return StatusCode(200, stripePayment);
    }

    [AllowAnonymous]
    [HttpGet("sendEmail")]
    public async Task<object> sendEmail()
    {
        string html = PaymentSuccessTemplate.GetTemplate();

        await _emailServices.SendEmailAsync("test.recipient@mail.example","Test",html);
        return "Email sent successfull";
        
    }

    [AllowAnonymous]
    [HttpGet("test")]
    public string Test()
    {
       return "Hello, PRMS";
    }
}
