/*
 * Holds the data of one sales invoice and turns it into receipt output through an IReceiptWriter.
 * Callers fill the public properties, including the product, discount and tax-rate lists, and then
 * call BuildCommand. BuildCommand writes NumberOfCopies complete documents in a fixed order: logo
 * and store header, order and customer details, dates, grouped product lines, totals and tenders,
 * order number, an optional QR code, footer text and a paper cut. Product entries that share a
 * SKU, void state and refund state are merged into one printed line. After all copies, a
 * peripheral command is added only for completed, non-refunded sales that meet a tender condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using TeltaTia.Core.Abstractions;
using StarMicronics.StarIOExtension;

namespace ZenviVio.Core.Demo.DTO
{
    /// <summary>
    /// BuildCommand reads these properties as they are; apart from summing grouped product lines,
    /// nothing here computes totals, taxes or savings, so the printed figures are exactly the
    /// values callers assign.
    /// </summary>
    public class InvoiceDTO : IReciepts
    {
        /// <summary>
        /// BuildCommand reads PictureURL and LogoPath from these settings. A null value passed to
        /// the constructor makes BuildCommand throw on its first copy.
        /// </summary>
        private readonly IApplicationSettings _applicationSettings;
        public string CompanyName { get; set; }
        public string CompanyWebSite { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyStateProvince { get; set; }
        public string CompanyPostalCode { get; set; }
        public string CompanyCountry { get; set; }
        public string CompanyPhone { get; set; }
        public string GSTNumber { get; set; }

        public string OnlineOrderCode { get; set; }
        public int? OrderId { get; set; }
        public int PatientId { get; set; }
        public string PatientName { get; set; }
        public string Register { get; set; }
        public int RewardPoint { get; set; }
        public int VisitCount { get; set; }
        public string DateTime { get; set; }
        public decimal SubTotal { get; set; }
        public decimal SubTotalWithDiscount { get; set; }
        public decimal PST { get; set; }
        public decimal GST { get; set; }
        public decimal QST { get; set; }
        public decimal HST { get; set; }
        public decimal PST_Vape { get; set; }
        public decimal Total { get; set; }
        public decimal Paid { get; set; }
        public decimal Due { get; set; }
        public decimal Change { get; set; }
        public decimal Cash { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal StoreCredit { get; set; }
        public decimal GiftCard { get; set; }
        public decimal Tips { get; set; }
        /// <summary>
        /// Sets how many times the copy loop in BuildCommand runs. Zero or a negative value prints
        /// nothing, but the peripheral check after the loop still runs.
        /// </summary>
        public int NumberOfCopies { get; set; }
        public decimal Refund { get; set; }
        public bool IsCompleted { get; set; }
        public string MemberLabel { get; set; }
        public bool HideMedicalMessage { get; set; }
        public bool HideRewards { get; set; }
        public decimal ShippingCost { get; set; }
        public decimal DepositAmount { get; set; }
        public decimal WeightPerUnit { get; set; }
        public bool FianlSaleTextShowOnReceipt { get; set; }
        public bool FulfillmentEnabled { get; set; }
        public string EmployeeFirstName { get; set; }
        public string EmployeeLastName { get; set; }
        /// <summary>
        /// CreatedDate and RefundDate each add a line only when set. CompletedDate is printed on
        /// every copy.
        /// </summary>
        public DateTime? CreatedDate { get; set; }
        public DateTime CompletedDate { get; set; }
        public DateTime? RefundDate { get; set; }
        public string PosReceiptBottomText { get; set; }
        /// <summary>
        /// This is the invoice-wide switch. The product loop tests this property, not the
        /// per-product field of the same name, before it shows the Regular and Member price pair.
        /// </summary>
        public bool showOriginalNonMemberPrice { get; set; }
        public decimal MemberSavings { get; set; }
        public decimal ProductCount { get; set; }
        /// <summary>
        /// Products, Discounts and TaxRates are enumerated without null checks, so each must be set
        /// (an empty list is fine) before BuildCommand runs.
        /// </summary>
        public List<InvoiceDiscountDTO> Discounts { get; set; }
        public List<InvoiceTaxRateDTO> TaxRates { get; set; }
        public List<InvoiceProductDTO> Products { get; set; }
        public decimal TotalDiscountsOnProducts { get; set; }
        public decimal TotalDiscounts { get; set; }
        public bool UseFNTax { get; set; }
        public bool TaxExemptAll { get; set; }
        public bool InStoreTipEnabled { get; set; }
        /// <summary>
        /// When non-empty, its UTF-8 bytes are placed inside raw printer command bytes near the end
        /// of every copy.
        /// </summary>
        public string QrCode { get; set; }
        /// <summary>
        /// Only the settings are injected here; every other value is assigned through properties
        /// after construction.
        /// </summary>
        public InvoiceDTO(IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }

        /// <summary>
        /// Each copy is wrapped in BeginDocument and EndDocument and ends with a paper cut.
        /// Alignment, font style and emphasis are set again at each section, so the order of the
        /// calls below is the receipt layout.
        /// </summary>
        public void BuildCommand(IReceiptWriter writer)
        {
            for (int copy = 0; copy < NumberOfCopies; copy++)
            {

                writer.BeginDocument();


                // The check uses PictureURL, while the bitmap comes from LogoPath. With an empty
                // PictureURL no image is sent, but the following line feed is still written.
                if (!string.IsNullOrEmpty(_applicationSettings.PictureURL))
                {
                    writer.AppendBitmap(_applicationSettings.LogoPath, true);
                }
                writer.AppendLineFeed();

                writer.AppendAlignment(AlignmentPosition.Center);
                writer.AppendFontStyle(FontStyleType.A);
                writer.AppendEmphasis(true);
                // Null name fields print as empty strings, so the header keeps the same number of
                // lines.
                writer.Append(CompanyName == null ? "" : CompanyName);
                writer.AppendEmphasis(false);
                writer.AppendLineFeed();
                writer.Append(CompanyWebSite == null ? "" : CompanyWebSite);

                writer.AppendLineFeed();
                writer.Append(CompanyAddress == null ? "" : CompanyAddress);
                writer.AppendLineFeed();
                // String concatenation turns null parts into empty text, so with all four values
                // null this line prints ", , , ".
                string defaultAddress = CompanyCity + ", " + CompanyStateProvince + ", " + CompanyPostalCode + ", " + CompanyCountry;
                writer.Append(defaultAddress);
                writer.AppendLineFeed();
                writer.Append(CompanyPhone == null ? "" : CompanyPhone);
                writer.AppendLineFeed();
                // The framed code block appears only when an online order code is present. Its
                // label is "Queued Order" when FulfillmentEnabled is true and "Online Order"
                // otherwise.
                if (!string.IsNullOrEmpty(OnlineOrderCode))
                {
                    writer.Append("____________________________________________");
                    writer.AppendLineFeed();
                    string orderLabel = FulfillmentEnabled ? "Queued Order" : "Online Order";
                    writer.AppendLineFeed();
                    writer.Append($"{orderLabel} Code : ");
                    writer.AppendLineFeed();
                    writer.Append(OnlineOrderCode);
                    writer.AppendLineFeed();
                    writer.Append("____________________________________________");
                    writer.AppendLineFeed();
                }
                writer.AppendLineFeed();
                writer.AppendAlignment(AlignmentPosition.Left);
                if (!string.IsNullOrEmpty(GSTNumber))
                {
                    // These lines end with an embedded newline instead of a separate
                    // AppendLineFeed call.
                    writer.Append($"GST#: {GSTNumber}\n");
                }
                if (!string.IsNullOrEmpty(Register))
                {
                    writer.Append($"Terminal: {Register}\n");
                }
                // The line is printed when either name is set. With only a first name, the line
                // ends in a trailing space.
                if (!string.IsNullOrEmpty(EmployeeFirstName) || !string.IsNullOrEmpty(EmployeeLastName))
                {
                    writer.Append($"Employee: {EmployeeFirstName} {EmployeeLastName}\n");
                }
                // The whole customer block depends on PatientId being above zero. HideRewards
                // hides only the rewards and visit-count lines, and each of those also needs a
                // positive value.
                if (PatientId > 0)
                {
                    if (!HideRewards)
                    {
                        if (RewardPoint > 0)
                        {
                            writer.Append($"Rewards: {RewardPoint}");
                            writer.AppendLineFeed();
                        }
                        if (VisitCount > 0)
                        {
                            writer.Append($"Visit Count: {VisitCount}");
                            writer.AppendLineFeed();
                        }
                    }

                    // A null or empty MemberLabel falls back to "Patient". For example, PatientId
                    // 42 prints "Patient #42", and the same label prefixes the name line.
                    string memberLabel = (MemberLabel != null && MemberLabel != "") ? MemberLabel : "Patient";
                    writer.Append(memberLabel + " #" + PatientId);
                    writer.AppendLineFeed();
                    if (!string.IsNullOrEmpty(PatientName))
                    {
                        writer.Append(memberLabel + $" Name: {PatientName}");
                        writer.AppendLineFeed();
                    }
                    // The notice is centred and bold, then alignment goes back to left so the date
                    // lines keep their position.
                    if (!HideMedicalMessage)
                    {
                        writer.AppendAlignment(AlignmentPosition.Center);
                        writer.AppendEmphasis(true);
                        writer.Append("For medical use only");
                        writer.AppendEmphasis(false);
                        writer.AppendLineFeed();
                        writer.AppendAlignment(AlignmentPosition.Left);
                    }
                }
                writer.AppendLineFeed();
                // The line feed after this block always runs, so a null CreatedDate leaves a blank
                // line. The date pattern uses a 24-hour clock, with day and month names from the
                // current culture.
                if (CreatedDate != null)
                {
                    writer.Append("Created Date: " + ((DateTime)CreatedDate).ToString("ddd MMM dd, yyyy HH:mm:ss"));
                }
                writer.AppendLineFeed();
                writer.Append("Completed Date: " + CompletedDate.ToString("ddd MMM dd, yyyy HH:mm:ss"));
                writer.AppendLineFeed();
                if (RefundDate != null)
                {
                    writer.Append("Refund Date: " + ((DateTime)RefundDate).ToString("ddd MMM dd, yyyy HH:mm:ss"));
                    writer.AppendLineFeed();
                }
                writer.AppendLineFeed();
                writer.AppendAlignment(AlignmentPosition.Center);
                writer.Append("____________________________________________");
                writer.AppendLineFeed();
                writer.AppendLineFeed();

                // Entries are merged by SKU, IsVoided and IsRefunded. Quantity, Price,
                // OriginalNonMemberPrice and PriceWithDiscount are summed, and every other value
                // comes from the group's first entry. For example, two unvoided entries of SKU A1
                // at quantity 1 and price 5.00 become one line of quantity 2 and price 10.00.
                // Entries with a null SKU and the same flags share a key and merge the same way.
                var groupedItems = Products.GroupBy(item => new { item.SKU, item.IsVoided, item.IsRefunded })
                                  .Select(group => new
                                  {
                                      SKU = group.Key.SKU,
                                      IsVoided = group.Key.IsVoided,
                                      IsRefunded = group.Key.IsRefunded,
                                      ProductName = group.First().ProductName,
                                      LotNumber = group.First().LotNumber,
                                      Quantity = group.Sum(item => item.Quantity),
                                      PricePerUnit = group.First().PricePerUnit,
                                      Price = group.Sum(item => item.Price),
                                      OriginalNonMemberPrice = group.Sum(item => item.OriginalNonMemberPrice),
                                      DiscountText = group.First().DiscountText,
                                      OrderProductDiscountReason = group.First().OrderProductDiscountReason,
                                      PriceWithDiscount = group.Sum(item => item.PriceWithDiscount),
                                      ProductDiscountList = group.First().ProductDiscountList,
                                      showOriginalNonMemberPrice = group.First().showOriginalNonMemberPrice,
                                      count = group.Count()
                                  })
                                  .ToList();

                // Every item starts in font B and left-aligned. ElementAt on the list returns the
                // entry at index i.
                for (int i = 0; i < groupedItems.Count; i++)
                {
                    writer.AppendFontStyle(FontStyleType.B);
                    writer.AppendAlignment(AlignmentPosition.Left);
                    var item = groupedItems.ElementAt(i);

                    // Voided items show their name wrapped in ## markers so they stand apart from
                    // sold lines.
                    if (item.IsVoided)
                    {
                        writer.AppendEmphasis(true);
                        writer.Append("## " + item.ProductName + " ##");
                        writer.AppendLineFeed();
                        writer.AppendEmphasis(false);
                    }
                    else
                    {
                        writer.AppendEmphasis(true);
                        writer.Append(item.ProductName);
                        writer.AppendLineFeed();
                        writer.AppendEmphasis(false);
                    }
                    if (!string.IsNullOrEmpty(item.SKU))
                    {
                        writer.Append("[SKU : " + item.SKU + "]");
                        writer.AppendLineFeed();
                    }
                    if (!string.IsNullOrEmpty(item.LotNumber))
                    {
                        writer.Append("Lot number : " + item.LotNumber);
                        writer.AppendLineFeed();
                    }

                    writer.AppendAlignment(AlignmentPosition.Left);
                    // Quantity is the summed value and PricePerUnit comes from the first entry.
                    // For example, the merged A1 line prints "2 x $5.00 each".
                    writer.Append(item.Quantity.ToString() + " x $" + item.PricePerUnit.ToString() + " each");
                    writer.AppendLineFeed();
                    // Only one branch prints each item's price block, in this order: voided,
                    // refunded, DiscountText, ProductDiscountList, plain price. A refunded item
                    // with discount text therefore shows only the refund lines.
                    if (item.IsVoided)
                    {
                        writer.AppendLineFeed();
                        writer.AppendAlignment(AlignmentPosition.Center);
                        writer.Append($"VOIDED");
                        writer.AppendLineFeed();
                    }
                    else if (item.IsRefunded)
                    {
                        writer.AppendAlignment(AlignmentPosition.Right);
                        // C2 takes its currency symbol and layout from the current culture, while
                        // the N2 lines elsewhere put a literal $ in front.
                        writer.Append($"- {item.Price:C2}");
                        writer.AppendLineFeed();
                        writer.AppendAlignment(AlignmentPosition.Center);
                        writer.Append($"**REFUNDED**");
                        writer.AppendLineFeed();
                    }
                    else if (!string.IsNullOrEmpty(item.DiscountText))
                    {
                        writer.AppendAlignment(AlignmentPosition.Right);
                        // The Regular and Member pair is shown only when the invoice switch is on
                        // and the summed original price is higher. For example, 12.00 against
                        // 10.00 prints both lines, while equal values print only "$10.00".
                        if (showOriginalNonMemberPrice && item.OriginalNonMemberPrice > item.Price)
                        {
                            writer.Append($"Regular Price: ${item.OriginalNonMemberPrice.ToString("N2")}");
                            writer.AppendLineFeed();

                            writer.Append($"Member Price: ${item.Price.ToString("N2")}");
                            writer.AppendLineFeed();
                        }
                        else
                        {
                            writer.Append($"${item.Price.ToString("N2")}");
                            writer.AppendLineFeed();
                        }

                        writer.AppendAlignment(AlignmentPosition.Right);
                        writer.Append($"- {item.DiscountText:C2}");
                        writer.AppendLineFeed();
                        // When a reason is present, it is printed through its ToString before the
                        // discounted price. Both branches end with PriceWithDiscount.
                        if (item.OrderProductDiscountReason != null)
                        {
                            writer.AppendAlignment(AlignmentPosition.Right);
                            writer.Append($"Discount Type : {item.OrderProductDiscountReason.ToString()}");
                            writer.AppendLineFeed();

                            writer.Append($"{item.PriceWithDiscount:C2}");
                            writer.AppendLineFeed();
                        }
                        else
                        {
                            writer.AppendAlignment(AlignmentPosition.Right);
                            writer.Append($"{item.PriceWithDiscount:C2}");
                            writer.AppendLineFeed();
                        }


                    }
                    else if (item.ProductDiscountList != null)
                    {
                        writer.AppendAlignment(AlignmentPosition.Right);
                        if (showOriginalNonMemberPrice && item.OriginalNonMemberPrice > item.Price)
                        {
                            writer.Append($"Regular Price: ${item.OriginalNonMemberPrice.ToString("N2")}");
                            writer.AppendLineFeed();

                            writer.Append($"Member Price: ${item.Price.ToString("N2")}");
                            writer.AppendLineFeed();
                        }
                        else
                        {
                            writer.Append($"${item.Price.ToString("N2")}");
                            writer.AppendLineFeed();
                        }

                        // Each discount prints as its text and amount after a "$-" prefix. For
                        // example, Amount 2.5 prints "$-2.50".
                        foreach (var discount in item.ProductDiscountList)
                        {
                            writer.Append($"{discount.Text}:      $-{discount.Amount.ToString("N2")}");
                            writer.AppendLineFeed();
                        }
                    }
                    else
                    {
                        writer.AppendAlignment(AlignmentPosition.Right);
                        if (showOriginalNonMemberPrice && item.OriginalNonMemberPrice > item.Price)
                        {
                            writer.Append($"Regular Price: ${item.OriginalNonMemberPrice.ToString("N2")}");
                            writer.AppendLineFeed();

                            writer.Append($"Member Price: ${item.Price.ToString("N2")}");
                            writer.AppendLineFeed();
                        }
                        else
                        {
                            writer.Append($"${item.Price.ToString("N2")}");
                            writer.AppendLineFeed();
                        }
                    }

                }
                // The totals section switches back to font A for the rule, then uses font B
                // right-aligned for the amounts.
                writer.AppendFontStyle(FontStyleType.A);
                writer.AppendAlignment(AlignmentPosition.Center);
                writer.Append("____________________________________________");
                writer.AppendLineFeed();
                writer.AppendLineFeed();
                writer.AppendFontStyle(FontStyleType.B);
                writer.AppendAlignment(AlignmentPosition.Right);
                writer.Append($"Subtotal: {SubTotal:C2}");
                writer.AppendLineFeed();

                // Each invoice-level discount gets its own line before the summary discount lines.
                foreach (var discount in Discounts)
                {
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append($"{discount.Text}: - {discount.Value:C2}");
                    writer.AppendLineFeed();
                }
                if (TotalDiscountsOnProducts > 0)
                {
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append($"Total Discount on Products: -{TotalDiscountsOnProducts:C2}");
                    writer.AppendLineFeed();
                }
                if (TotalDiscounts > 0)
                {
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append($"Total Discount: -{TotalDiscounts:C2}");
                    writer.AppendLineFeed();
                }

                // The line appears only when the value is positive and differs from SubTotal. For
                // example, 90 against 100 prints it, while 0 or 100 skips it.
                if (SubTotalWithDiscount > 0 && SubTotalWithDiscount != SubTotal)
                {
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append($"Subtotal including Discount: {SubTotalWithDiscount:C2}");
                    writer.AppendLineFeed();
                }
                foreach (var taxRate in TaxRates)
                {
                    writer.AppendAlignment(AlignmentPosition.Right);
                    // Tax amounts are printed with two decimals and no currency symbol. For
                    // example, 5.5 prints as "5.50".
                    writer.Append($"{taxRate.Name}: {taxRate.Value.ToString("N2")}");
                    writer.AppendLineFeed();
                }
                if (UseFNTax)
                {
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append($"This order has FN tax applied.");
                    writer.AppendLineFeed();
                }
                if (TaxExemptAll)
                {
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append($"This order has all tax exemption applied.");
                    writer.AppendLineFeed();
                }

                // ShippingCost is printed under the label "Delivery Cost" only when it is above
                // zero.
                if (ShippingCost > 0.00M)
                {
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append($"Delivery Cost: {ShippingCost:C2}");
                    writer.AppendLineFeed();

                }
                if (DepositAmount > 0.00M)
                {
                    writer.AppendAlignment(AlignmentPosition.Right);
                    // This amount uses plain ToString, so it keeps the decimal's stored scale. For
                    // example, 10.5 prints "$10.5" and 10.50 prints "$10.50". Store Credit and
                    // Gift Card below work the same way.
                    writer.Append("Deposit Amount: $" + DepositAmount.ToString());
                    writer.AppendLineFeed();

                }
                // Total, Paid, Due and Change are printed on every copy, even when they are zero.
                writer.AppendAlignment(AlignmentPosition.Right);
                writer.Append($"Total: {Total:C2}");
                writer.AppendLineFeed();

                writer.Append($"Paid: {Paid:C2}");
                writer.AppendLineFeed();

                writer.Append($"Due: {Due:C2}");
                writer.AppendLineFeed();

                writer.Append($"Change: {Change:C2}");
                writer.AppendLineFeed();

                // When tips are enabled, the Tips line is printed even if Tips is zero.
                if (InStoreTipEnabled)
                {
                    writer.Append($"Tips: {Tips:C2}");
                    writer.AppendLineFeed();
                }
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append("Received Payment:");
                writer.AppendLineFeed();
                writer.AppendAlignment(AlignmentPosition.Right);
                // Only tenders with positive amounts are listed under "Received Payment", each
                // right-aligned.
                if (Cash > 0)
                {
                    writer.Append($"Cash: ${Cash.ToString("N2")}");
                    writer.AppendLineFeed();
                }
                if (Debit > 0)
                {
                    writer.Append($"Debit: ${Debit.ToString("N2")}");
                    writer.AppendLineFeed();
                }
                if (Credit > 0)
                {
                    writer.Append($"Credit: ${Credit.ToString("N2")}");
                    writer.AppendLineFeed();
                }
                if (StoreCredit > 0)
                {
                    writer.Append("Store Credit: $" + StoreCredit.ToString());
                    writer.AppendLineFeed();
                }
                if (GiftCard > 0)
                {
                    writer.Append("Gift Card: $" + GiftCard.ToString());
                    writer.AppendLineFeed();
                }

                // A positive Refund adds a separate framed section, with the amount in N2 format
                // under the REFUNDED label.
                if (Refund > 0)
                {
                    writer.AppendFontStyle(FontStyleType.A);
                    writer.AppendAlignment(AlignmentPosition.Center);
                    writer.Append("____________________________________________");
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendFontStyle(FontStyleType.B);
                    writer.AppendAlignment(AlignmentPosition.Left);
                    writer.Append($"REFUNDED");
                    writer.AppendLineFeed();
                    writer.AppendLineSpace(5);
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append($"${Refund.ToString("N2")}");
                    writer.AppendLineFeed();
                }

                // The "You Saved" wording applies only when CompanyStateProvince is exactly "BC";
                // the comparison is case-sensitive. Any other value prints "Member Savings".
                if (MemberSavings > 0)
                {
                    if (CompanyStateProvince == "BC")
                    {
                        writer.Append($"You Saved: ${MemberSavings.ToString("N2")}");
                        writer.AppendLineFeed();
                    }
                    else
                    {
                        writer.Append($"Member Savings: ${MemberSavings.ToString("N2")}");
                        writer.AppendLineFeed();
                    }

                }
                if (ProductCount > 0)
                {
                    // N0 rounds to a whole number with group separators. For example, 3.6 prints
                    // as 4.
                    writer.Append($"Product Count: {ProductCount.ToString("N0")}");
                    writer.AppendLineFeed();
                }

                writer.AppendFontStyle(FontStyleType.A);
                writer.AppendAlignment(AlignmentPosition.Center);
                writer.Append("____________________________________________");
                writer.AppendLineFeed();



                // The order number is printed in font B at enlarged size 2 by 2.
                if (OrderId != null)
                {
                    writer.AppendLineFeed();
                    writer.AppendFontStyle(FontStyleType.B);
                    writer.AppendMultiple(2, 2);
                    writer.Append("Order # " + OrderId.ToString());
                }
                writer.AppendLineFeed();
                writer.AppendEmphasis(false);
                writer.AppendFontStyle(FontStyleType.A);
                writer.AppendAlignment(AlignmentPosition.Center);
                // The size, emphasis and font resets run whether or not an order number was
                // printed, so the footer always starts at normal size.
                writer.AppendMultiple(0, 0);
                writer.Append("____________________________________________");
                writer.AppendLineFeed();
                writer.AppendLineFeed();

                // The QR section sends raw command byte arrays in order: model, size, stored data,
                // then print. The data step has to come before the print step.
                if (!string.IsNullOrEmpty(QrCode))
                {
                    writer.AppendFontStyle(FontStyleType.A);
                    writer.AppendAlignment(AlignmentPosition.Center);
                    // 1. Select QR code model 2
                    writer.Append(new byte[] { 0x1D, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00 });

                    // 4. Set QR code size = 5
                    writer.Append(new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 0x05 });

                    // 5. Store QR code data
                    byte[] qrData = Encoding.UTF8.GetBytes(QrCode);
                    // The data length plus 3 is split into a low byte and a high byte. For
                    // example, a 20-byte code gives 23, so pL is 23 and pH is 0. A 300-byte code
                    // gives 303, so pL is 47 and pH is 1.
                    int qrLength = qrData.Length + 3;
                    byte pL = (byte)(qrLength & 0xFF);
                    byte pH = (byte)((qrLength >> 8) & 0xFF);
                    writer.Append(new byte[] { 0x1D, 0x28, 0x6B, pL, pH, 0x31, 0x50, 0x30 });
                    writer.Append(qrData);

                    // 6. Print QR code
                    writer.Append(new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30 });
                    writer.AppendLineFeed();
                    writer.Append("____________________________________________");
                    writer.AppendLineFeed();
                }

                // When FianlSaleTextShowOnReceipt is set, the two final-sale lines print below any
                // QR code.
                if (FianlSaleTextShowOnReceipt)
                {
                    writer.Append("ALL SALES ARE FINAL");
                    writer.AppendLineFeed();
                    writer.Append("No changes or returns");
                    writer.AppendLineFeed();
                }

                if (!string.IsNullOrEmpty(PosReceiptBottomText))
                {
                    writer.Append(PosReceiptBottomText);
                    writer.AppendLineFeed();
                }
                writer.AppendLineFeed();

                // The cut and EndDocument close this copy before the next copy begins.
                writer.AppendCutPaper();
                writer.EndDocument();
            }

            // This runs once after all copies, not once per copy. It needs a completed sale with
            // Refund at zero or below, and either no positive StoreCredit or some Cash or Debit.
            // For example, StoreCredit 10 with Cash 0 and Debit 0 skips it, while adding Cash 5
            // appends it.
            if (IsCompleted && (StoreCredit <= 0 || Cash > 0 || Debit > 0) && Refund <= 0)
            {
                writer.AppendPeripheral();
            }

        }
    }
}
