/*
 * Holds a device's service inspection state: the initial operation date, last and next service
 * dates, a reason count, and a list of service data items. The parameterless constructor starts
 * with an empty list, while the other keeps the list it is given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Models;

[ExcludeFromCodeCoverage]
public class ServiceInspectionData
{
    public ServiceInspectionData()
    {
        ItemsWithServiceReasons = new List<Service.ServiceData>();
    }

    public ServiceInspectionData(List<Service.ServiceData> itemsWithServiceReasons)
    {
        ItemsWithServiceReasons = itemsWithServiceReasons;
    }

    public virtual DateTime InitialOperationDate { get; set; }

    public virtual List<Service.ServiceData> ItemsWithServiceReasons { get; }

    public virtual DateTime LastServiceDate { get; set; }

    public virtual DateTime NextServiceDueDate { get; set; }

    public virtual int NumberOfServiceReasons { get; set; }
}
