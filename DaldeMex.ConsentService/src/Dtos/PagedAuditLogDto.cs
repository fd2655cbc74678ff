/*
 * Same page shape as the agreement list, holding audit entries; without attributes, JSON names
 * follow the property names.
 */
using DaldeMex.ConsentService.Dtos;
using System.Collections.Generic;

namespace DaldeMex.ConsentService.Dtos
{
    public  class PagedAuditLogDto
    {
        public List<AuditLogDto> Data { get; set; }
        public int Total_count { get; set; }
        public int Page_count { get; set; }
        public int? Page { get; set; }
    }
}
