/*
 * Prints a cash-drop slip for one employee through an IReceiptWriter. The slip has a bold company
 * and title header, the employee name, the register text, the amount, a note, a signature line and
 * the time of printing, and ends with a paper cut.
 */
using System;
using TeltaTia.Core.Abstractions;

namespace ZenviVio.Core.Demo.DTO
{
    public class CashDropDTO : IReciepts
    {
        public string CompanyName { get; set; }
        /// <summary>
        /// EmployeeId is not printed by BuildCommand.
        /// </summary>
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string Register { get; set; }
        public double Amount { get; set; }
        public string Note { get; set; }
        public void BuildCommand(IReceiptWriter writer)
        {
            writer.BeginDocument();
            writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
            writer.AppendFontStyle(StarMicronics.StarIOExtension.FontStyleType.A);
            writer.AppendEmphasis(true);
            writer.Append(this.CompanyName);
            writer.AppendLineFeed();
            writer.Append("CASH DROP");
            writer.AppendEmphasis(false);
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.Append("Employee name: " + this.EmployeeName);
            writer.AppendLineFeed();
            writer.Append(this.Register);
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            // C2 uses the current culture's currency format with two decimals. For example, 250.5
            // prints as $250.50 under a US English culture.
            writer.Append("Amount: " + String.Format("{0:C2}", this.Amount));
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.Append("Note: " + String.Format("{0}", this.Note));
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.Append("____________________________________________");
            writer.AppendLineFeed();
            writer.AppendEmphasis(true);
            writer.Append("SIGNATURE");
            writer.AppendEmphasis(false);
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            // The time comes from the local clock at print time, not from any field, so a reprint
            // shows a new time.
            writer.Append(DateTime.Now.ToString("ddd MMM dd yyyy hh:mm tt"));
            writer.AppendLineFeed();
            writer.AppendCutPaper();
            writer.EndDocument();
        }
    }
}
