using AutoMapper;
using DataLayer.Dtos.UserDto;
using GarsaLia.Models;

namespace GarsaLia.AutoMapper
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            // This maps properties by name; User members with no match in the DTO keep their
            // defaults.
            CreateMap<RegisterUserDto,User>();
        }
    }
}
