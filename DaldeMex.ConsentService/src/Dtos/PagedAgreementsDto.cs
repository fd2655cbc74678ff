/*
 * One page of agreements with total and page counts; Page is nullable, so it may be absent.
 */
using System.Collections.Generic;

namespace DaldeMex.ConsentService.Dtos
{
    public class PagedAgreementsDto
    {
        public List<AgreementDto> Data { get; set; }
        public int Total_count { get; set; }
        public int Page_count { get; set; }
        public int? Page { get; set; }
    }
}
