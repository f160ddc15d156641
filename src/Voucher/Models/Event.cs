/*
 * An event as the server sends it and as the local table stores it. SQLite ignores Store and
 * Vouchers. Only the store's name survives in the row, through StoreName, and the vouchers live in
 * their own table and are reattached by EventId.
 */
using System;
using System.Collections.ObjectModel;
using SQLite;

namespace BasicApp.Voucher.Models
{
    public class Event
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime Date { get; set; }

        public string Description1 { get; set; }

        // The address of the event's image.
        public string Image1 { get; set; }

        [Ignore]
        public Store Store { get; set; }

        // The store's name, as the event's row keeps it.
        public string StoreName
        {
            get => Store?.Name;
            // Setting the name replaces Store with a new one that holds only the name; this is how
            // a row read back gets its Store.
            set => Store = new Store { Name = value };
        }

        [Ignore]
        public ObservableCollection<Voucher> Vouchers { get; set; }

        /// <summary>
        /// Day/month/year with 24-hour time.
        /// </summary>
        public string GetEventDate => Date.ToString("dd/MM/yyyy HH:mm");
    }

    public class Store
    {
        public string Name { get; set; }
    }
}
