/*
 * Lets an API client switch to another base URL at runtime.
 */
using System;

namespace MELTAZA.LANLEBEX.Cockpit.Api.RestService
{
    public interface IBaseApiClient
    {
        void ReConfigure(String url);
    }
}
