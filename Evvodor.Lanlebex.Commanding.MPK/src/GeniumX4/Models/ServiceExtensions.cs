using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Models;

public static class ServiceExtensions
{
    private static readonly DateTime _baseDateTime = new(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static string AsString(this DateTime serviceDate) => serviceDate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

    /// <summary>
    /// This method returns the difference in days from the Next Service Inspection date and today as a string
    /// </summary>
    public static string GetDaysLeftUntilNextService(this ServiceInspectionData data)
    {
        // The "dd" format gives only the days part of the span, so it is wrong for spans of 100
        // days or more. Passed dates give a value with a leading minus sign.
        var span = data.NextServiceDueDate - DateTime.Today.ToUniversalTime();
        return (span < TimeSpan.Zero ? "-" : string.Empty) + span.ToString("dd");
    }

    /// <summary>
    /// Returns (0, 0) when the item is absent, which cannot be told apart from a real zero reading.
    /// </summary>
    public static (uint errorValue, uint threshold) GetServiceErrorInfo(this ServiceInspectionData data, ServiceError error)
    {
        var value = data.ItemsWithServiceReasons.FirstOrDefault(i => i.ItemId == (int)error);
        if (value is null)
        {
            return new();
        }

        return new ValueTuple<uint,uint>(value.CurrentValue, value.Threshold);
    }
    
    public static List<ServiceError> GetServiceErrors(this ServiceInspectionData data)
    {
        var serviceErrors = new List<ServiceError>();
        var utcNow = DateTime.UtcNow;

        // MDATE reached
        if (data.NextServiceDueDate <= utcNow)
        {
            serviceErrors.Add(ServiceError.MaintenanceDateIsReached);
        }
        // Service is due in 4 weeks
        else if (data.NextServiceDueDate.AddDays(-28) <= utcNow)
        {
            serviceErrors.Add(ServiceError.NextMaintenanceIsDue);
        }

        // Every applicable item id is cast straight to ServiceError, so ids without a matching
        // enum member still appear in the list.
        foreach (var serviceEvent in data.ItemsWithServiceReasons)
        {
            if (serviceEvent.IsApplicable == 1)
            {
                serviceErrors.Add((ServiceError)serviceEvent.ItemId);
            }
        }

        return serviceErrors;
    }
    
    public static bool HasServiceError(this ServiceInspectionData data, ServiceError error)
    {
        if (data.ItemsWithServiceReasons is null)
        {
            return false;
        }
        
        return data.ItemsWithServiceReasons.Any(x => x.ItemId == (int)error && x.IsApplicable == 1);
    }

    /// <summary>
    /// Tells if there are any service errors.
    /// (Next Service Inspection is due in 4 weeks or is reached)
    /// </summary>
    public static bool HasServiceError(this ServiceInspectionData data)
    {
        var now = DateTime.UtcNow;
        // The 28-day condition already covers the "reached" case. The result is true from 28 days
        // before the due date onward and ignores the service items.
        return data.NextServiceDueDate.AddDays(-28) <= now || data.NextServiceDueDate <= now;
    }
    
    /// <summary>
    /// Device timestamps count seconds from 2000-01-01 UTC, so 86400 gives 2000-01-02.
    /// </summary>
    public static DateTime ToServiceDate(this int seconds)
    {
        return _baseDateTime.AddSeconds(seconds);
    }
}
