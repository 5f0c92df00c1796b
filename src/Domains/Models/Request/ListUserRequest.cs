using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models.Request;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Com.Brimedor.Domains.Models.Request;

    /// <summary>
    /// User list filter, paged through the fields inherited from PaginationRequest.
    /// </summary>
    public class ListUserRequest : PaginationRequest
    {
        public string Search { get; set; }

        public bool PorteurProjetOnly { get; set; }

        /// <summary>
        /// Nullable entries, so the list can carry a null alongside real roles.
        /// </summary>
        public List<Role?> Role { get; set; }

        /// <summary>
        /// Property names to order by; a leading '-' orders descending.
        /// </summary>
        public List<string> sorters { get; set; }
    }
