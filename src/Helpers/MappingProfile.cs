/*
 * AutoMapper maps that AddAutoMapper finds when it scans this assembly in Program. ServiceManager
 * uses the state and LGA maps on DataExchange lists and the log map when it records payment
 * initializations.
 */
using AutoMapper;
using RevenueDataExchange.WebApi.Dtos;
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Model;

namespace RevenueDataExchange.WebApi.Helpers
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<StateData, StatesData>();
            CreateMap<LgaData, LgasData>();
            CreateMap<ExternalPaymentLogDto, ExternalPaymentLog>();
        }
    }
}
