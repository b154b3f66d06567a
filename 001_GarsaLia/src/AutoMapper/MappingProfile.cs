/*
 * Declares the AutoMapper maps that turn incoming register, create and coordinate-update DTOs into
 * model objects, and turn police templates and their coordinates into view DTOs. AutoMapper builds
 * these maps when the profile is loaded.
 */
using AutoMapper;
using DataLayer.Dtos.PoliceTemplateDto;
using DataLayer.Dtos.UserDto;
using GarsaLia.Models;

namespace GarsaLia.AutoMapper
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<RegisterUserDto,User>();
            CreateMap<CreatePoliceTemplateDto, PoliceTemplate>();
            CreateMap<PoliceTemplate, DataLayer.Dtos.PoliceTemplateDto.ViewPoliceTemplateDto.ViewPoliceTemplateDto>();
            CreateMap<Coordinate, DataLayer.Dtos.PoliceTemplateDto.ViewPoliceTemplateDto.ViewCoordinatesForPoliceTemplateDto>();
            // CreatedBy and CreatedAt are written by the repository as display text.
            CreateMap<PoliceTemplate, ViewAllPoliceTemplatesDto>()
                .ForMember(d => d.CreatedBy, o => o.Ignore())
                .ForMember(d => d.CreatedAt, o => o.Ignore());
            // Maps coordinate-update DTOs onto Coordinate models, the reverse direction of the
            // coordinate view map above.
            CreateMap<DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto.UpdateCoordinatesDto, Coordinate>();
        }
    }
}
