using System;
using SQLite;

namespace BasicApp.Voucher.Models
{
    public class TokenOffset
    {
        [PrimaryKey]
        public int Id { get; set; }

        // The server's clock less the device's, from the last response's Date header.
        public TimeSpan Offset { get; set; }
    }
}
