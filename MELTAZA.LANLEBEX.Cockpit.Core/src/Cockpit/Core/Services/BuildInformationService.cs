/*
 * An empty implementation of IBuildInformationService with no members.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	public class BuildInformationService : IBuildInformationService
	{
	}
}
