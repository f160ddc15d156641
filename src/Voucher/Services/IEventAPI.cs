/*
 * Refit call for the user's events, each with its vouchers, keyed by user token, app version and
 * device.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BasicApp.Voucher.Models;
using Refit;

namespace BasicApp.Voucher.Services
{
    public interface IEventAPI
    {
        [Get("/events")]
        Task<List<Event>> GetEvents(Guid userToken, string appVersion, Guid deviceToken);
    }
}
