/*
 * One audit record: the acting user, the time, the action kind and a free-form event payload
 * string, under default JSON names.
 */
using DaldeMex.ConsentService.Enums;
using System;

namespace DaldeMex.ConsentService.Dtos
{
    public class AuditLogDto
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public DateTime TimeStamp { get; set; }
        public AuditLogAction Action { get; set; }
        public string EventData { get; set; }
    }
}
