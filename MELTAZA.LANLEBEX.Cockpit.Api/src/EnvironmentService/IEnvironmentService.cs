/*
 * Lists the names of available environments and fetches one environment's details from request
 * DTOs; unlike the other services it does not extend IBaseApiClient.
 */
using MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentService
{
    public interface IEnvironmentService
    {
        Task<List<string>> GetAvailableEnvironments(AvailableEnvironmentsRequestDto dto);
        Task<EnvironmentDto> GetEnvironment(EnvironmentRequestDto dto);
    }
}
