using System;
using System.Collections.Generic;
using ObteZa.ActivityData.Models;


namespace ObteZa.ActivityData.Services
  {
  /// <summary>
  /// The service that provides advanced functionality for
  /// aggregating activity logs uploaded from the user devices
  /// </summary>
  public interface IActivityDataCalculationService
    {
    /// <summary>
    /// Calculates the activity data
    /// </summary>
    ActivityDataModel CreateActivityData(List<RawActivityDataModel> logs,
      DateTime from,
      DateTime to,
      bool includeEmptyEntries = false,
      bool includeDetails = false,
      bool includeGeniumX4 = false);
    }
  }
