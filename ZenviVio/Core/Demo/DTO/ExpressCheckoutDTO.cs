/*
 * Builds the slip for an online or express order. After the order code and optional POS id come
 * the date, total, card digits, customer, payment state, the fulfilment mode with delivery details
 * when relevant, pickup date and time, and a product list. The caller fills the properties, and
 * BuildCommand reads them once in a fixed order and writes straight to the receipt writer. Address
 * decides between the pickup and the shipping or delivery branches, and product rows are merged by
 * SKU and name before printing. ExpressCheckoutProductDTO holds one raw row of that list.
 */
using StarMicronics.StarIOExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaTia.Core.Abstractions;

namespace ZenviVio.Core.Demo.DTO
{
    /// <summary>
    /// Renders through IReciepts like the cash-out slip but takes no settings, since it prints no
    /// logo.
    /// </summary>
    public class ExpressCheckoutDTO : IReciepts
    {
        public int OrderId { get; set; }
        public int OnlineOrderCode { get; set; }
        public int? GeneratedOrderId { get; set; }
        public string OrderType { get; set; }
        public string CustomerName { get; set; }
        public string Address { get; set; }
        public string AddressTwo { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        /// <summary>
        /// When true, adds a banner line under the header.
        /// </summary>
        public bool IsBuddiOrder { get; set; }
        public string LastFourDigits { get; set; }
        public bool Paid { get; set; }
        public string OrderDate { get; set; }
        public string PickUpDate { get; set; }
        public string PickUpTime { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// Read only when Address is empty. CurbSidePickUp wins if both flags are set, and neither
        /// set means store pickup.
        /// </summary>
        public bool DriveThroughPickUp { get; set; }
        /// <summary>
        /// Hours after midnight as a decimal, so 13.5 prints as 01:30 PM. Used only on the delivery
        /// branch.
        /// </summary>
        public decimal? PreferredDeliveryTime { get; set; }
        public bool CurbSidePickUp { get; set; }
        /// <summary>
        /// Checked only when Address is set. When true, the slip prints [Shipping] with no address
        /// lines.
        /// </summary>
        public bool ForShipping { get; set; }
        /// <summary>
        /// Must be non-null when BuildCommand runs, because the grouping below enumerates it
        /// without a check.
        /// </summary>
        public List<ExpressCheckoutProductDTO> Products { get; set; }
        public void BuildCommand(IReceiptWriter writer)
        {
            // === BEGIN DOCUMENT ===
            writer.BeginDocument();

            writer.AppendAlignment(AlignmentPosition.Center);
            writer.AppendFontStyle(FontStyleType.B);
            writer.Append("____________________________________________");
            writer.AppendLineFeed();
            writer.AppendLineFeed();

            // --- Order Type ---
            writer.AppendAlignment(AlignmentPosition.Center);
            writer.AppendFontStyle(FontStyleType.A);
            writer.Append($"{OrderType} Code:");
            writer.AppendLineFeed();
            // The code prints on its own line under the order type label; a value of zero still
            // prints.
            writer.Append($"{OnlineOrderCode}");
            writer.AppendLineFeed();
            // The POS order id appears only once one has been assigned.
            if (GeneratedOrderId.HasValue)
            {
                writer.Append($"POS Order Id :");
                writer.AppendLineFeed();
                writer.Append($"{GeneratedOrderId}");
                writer.AppendLineFeed();
            }
            writer.AppendFontStyle(FontStyleType.B);
            writer.Append("____________________________________________");
            writer.AppendLineFeed();
            writer.AppendLineFeed();

            // --- Buddi Order ---
            if (IsBuddiOrder)
            {
                writer.AppendFontStyle(FontStyleType.A);
                writer.Append($"----------------Buddi Order----------------");
                writer.AppendLineFeed();
            }

            // --- General Info ---
            writer.AppendFontStyle(FontStyleType.A);
            writer.Append($"Date: {OrderDate}");
            writer.AppendLineFeed();
            // Uses decimal's default formatting, so the digits shown follow the value's stored
            // scale: 12.5m prints $12.5 and 12.50m prints $12.50.
            writer.Append($"Total Amount: ${Total}");
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            // --- Customer Info ---
            if (!string.IsNullOrEmpty(LastFourDigits))
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.AppendFontStyle(FontStyleType.A);
                writer.Append($"Last four digits : {LastFourDigits}");
                writer.AppendLineFeed();
                writer.AppendLineFeed();
            }
            if (!string.IsNullOrEmpty(CustomerName))
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.AppendFontStyle(FontStyleType.A);
                writer.Append($"Customer Name : {CustomerName}");
                writer.AppendLineFeed();
                writer.AppendLineFeed();
            }

            // --- Payment Info ---
            writer.AppendEmphasis(true);
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append($"Payment Status : {(Paid ? "Paid" : "No Paid")}");
            writer.AppendEmphasis(false);
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            // --- Delivery / Pickup Info ---
            if (string.IsNullOrEmpty(Address))
            {
                if (CurbSidePickUp) {
                    writer.AppendAlignment(AlignmentPosition.Center);
                    writer.AppendFontStyle(FontStyleType.A);
                    writer.Append($"[CurbSide PickUp]");
                    writer.AppendLineFeed();
                }
                else if (DriveThroughPickUp) {
                    writer.AppendAlignment(AlignmentPosition.Center);
                    writer.AppendFontStyle(FontStyleType.A);
                    writer.Append($"[DriveThrough PickUp]");
                    writer.AppendLineFeed();
                }   else{
                    writer.AppendAlignment(AlignmentPosition.Center);
                    writer.AppendFontStyle(FontStyleType.A);
                    writer.Append($"[Store PickUp]");
                    writer.AppendLineFeed();
                }
            }
            else
            {
                if (ForShipping)
                {
                    writer.AppendAlignment(AlignmentPosition.Center);
                    writer.AppendFontStyle(FontStyleType.A);
                    writer.Append($"[Shipping]");
                    writer.AppendLineFeed();
                }
                else
                {
                    writer.AppendAlignment(AlignmentPosition.Center);
                    writer.AppendFontStyle(FontStyleType.A);
                    writer.Append($"[Delivery]");
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Left);
                    writer.AppendFontStyle(FontStyleType.B);
                    if (PreferredDeliveryTime.HasValue)
                    {
                        // Converts decimal hours to a time of day: 13.5 becomes 13 h 30 min, is
                        // added to today's midnight, and shows on a 12-hour clock. Values of 24 or
                        // more roll into the next day and only the time prints, so 25 shows as
                        // 01:00 AM.
                        var timeSpan = TimeSpan.FromHours((double)PreferredDeliveryTime.Value);
                        var dateTime = DateTime.Today.Add(timeSpan);
                        var formattedTime = dateTime.ToString("hh:mm tt");
                        writer.Append($"Preferred Delivery Time: {formattedTime}");
                        writer.AppendLineFeed();
                    }
                    writer.Append($"Address: {Address}");
                    writer.AppendLineFeed();
                    if (!string.IsNullOrEmpty(AddressTwo))
                    {
                        writer.Append($"{AddressTwo}:");
                        writer.AppendLineFeed();
                    }
                    // City gates the whole locality line; State and PostalCode print beside it
                    // even when empty.
                    if (!string.IsNullOrEmpty(City))
                    {
                        writer.Append($"{City}, {State}, {PostalCode}");
                        writer.AppendLineFeed();
                    }
                    if (!string.IsNullOrEmpty(Phone))
                    {
                        writer.Append($"{Phone}:");
                        writer.AppendLineFeed();
                    }
                }
            }

            // Pickup date and time print after the fulfilment block in either branch, whenever
            // they are set.
            if (!string.IsNullOrEmpty(PickUpDate))
            {
                writer.Append($"Pickup Date : {PickUpDate}:");
                writer.AppendLineFeed();
            }
            if (!string.IsNullOrEmpty(PickUpTime))
            {
                writer.Append($"Pickup Time : {PickUpTime}:");
                writer.AppendLineFeed();
            }


            // --- Products ---
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.AppendFontStyle(FontStyleType.A);
            writer.AppendEmphasis(true);
            writer.Append("Products:");
            writer.AppendEmphasis(false);
            writer.AppendLineFeed();
            writer.AppendLineFeed();

            // Rows with the same SKU and product name merge into one, with their quantities
            // summed. For example, two "Tea" rows for SKU A1 with quantities 1 and 2 give one line
            // "Tea x 3  - A1". Groups keep the order of their first row, and Location comes from
            // that first row. ItemsCount records how many rows were merged.
            var products = Products.GroupBy(item => new { item.SKU, item.ProductName })
                  .Select(group => new
                  {
                      SKU = group.Key.SKU,
                      Quantity = group.Sum(item => item.Quantity),
                      ProductName = group.First().ProductName,
                      Location = group.First().Location,
                      ItemsCount = group.Count()
                  }).ToList();

            foreach (var item in products)
            {
                // A row without a name skips its name line but still prints its location and a
                // blank spacer.
                if (!string.IsNullOrEmpty(item.ProductName))
                {
                    writer.AppendFontStyle(FontStyleType.A);
                    writer.Append($"{item.ProductName} x {item.Quantity}");
                    if (!string.IsNullOrEmpty(item.SKU)) {
                        writer.Append($"  - {item.SKU}");
                    }
                    writer.AppendLineFeed();
                }
                if (!string.IsNullOrEmpty(item.Location))
                {  
                    writer.AppendFontStyle(FontStyleType.B);
                    writer.Append($"Location: {item.Location}");
                    writer.AppendLineFeed();
                }
                writer.AppendLineFeed();
            }


            // --- Footer ---
            writer.AppendFontStyle(FontStyleType.A);
            // The footer rule comes right before the cut; unlike the cash-out slip, no peripheral
            // command is sent.
            writer.Append("----------------------------------");
            writer.AppendLineFeed();

            writer.AppendCutPaper();
            writer.EndDocument();
        }

    }

    /// <summary>
    /// One ordered product row as received. Duplicate rows are allowed and are merged when printed.
    /// Quantity is a decimal, so fractional amounts print as given.
    /// </summary>
    public class ExpressCheckoutProductDTO
    {
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }  
        public string Location { get; set; }
        public string SKU { get; set; }
    }
}
