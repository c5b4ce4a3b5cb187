/*
 * Wraps a list of endpoint records under a Data property.
 */
using System.Collections.Generic;

namespace RennoTra.Core
{


    public class UrlAppSettingResponseModel
    {
        public List<AppUrlEndpointModel> Data { get; set; }
        public UrlAppSettingResponseModel()
        {
        }
    }
}
