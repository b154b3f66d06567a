/*
 * Sets up the api/User route for the organization and staff roles; [controller] becomes the class
 * name without its Controller suffix. The class defines no actions and only stores the injected
 * user service and mapper.
 */
using AutoMapper;
using BusinessLayer.Services.UserServices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using System.Text.Json;
using static System.Net.Mime.MediaTypeNames;

namespace GarsaLia.Controllers;

[Authorize(Roles = "organization,staff")]
[ApiController]
[Route("api/[controller]")]
public class UserController : ControllerBase
{
    private readonly IUserService _userService;
    private readonly IMapper _mapper;
   

    public UserController(IUserService userService, IMapper mapper)
    {
        _userService = userService;
        _mapper = mapper;
       
    }
}
