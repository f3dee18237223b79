/*
 * Turns one card payment, held as strings, into a printed receipt by driving an IReceiptWriter.
 * BuildCommand first picks every label and status text from LanguageCode, Type (Holder or
 * Merchant), CardType, AccountType, the CVM and swipe indicators and the numeric response code. It
 * then writes the receipt in a fixed order between BeginDocument and EndDocument. Only the holder
 * copy can be French, and merchant copies use English text. ResponseCode and TranscationDate must
 * always be usable. Amount must parse when the swipe indicator is T or H, because the method
 * parses or edits these values without checks.
 */
using System;
using TeltaTia.Core.Abstractions;

namespace ZenviVio.Core.Demo.DTO
{
    /// <summary>
    /// Every field is a string set by the caller, and nothing here normalises them. Exact-match
    /// codes such as "Debit", "CREDIT", "Q" or "00" are therefore case-sensitive.
    /// </summary>
    public class CardInvoiceDTO : IReciepts
    {
        public string AddressOne { get; set; }
        public string AddressTwo { get; set; }
        public string AddressThree { get; set; }
        public string TranscationType { get; set; }
        public string AccountType { get; set; }
        public string Amount { get; set; }
        public string CardType { get; set; }
        public string CardNumber { get; set; }
        public string CardName { get; set; }
        public string TranscationDate { get; set; }
        public string TranscationTime { get; set; }
        public string Reference { get; set; }
        public string AuthCode { get; set; }
        public string ISO { get; set; }
        public string ResponseCode { get; set; }
        public string LanguageCode { get; set; }
        public string AppLabel { get; set; }
        public string AppPreferredName { get; set; }
        public string Aid { get; set; }
        public string TvrArqc { get; set; }
        public string TvrTcacc { get; set; }
        public string Tsi { get; set; }
        public string CvmIndicator { get; set; }
        public string SwipeIndicator { get; set; }
        public string Type { get; set; }
        public string InvoiceNumber { get; set; }
        public string FFDT { get; set; }
        /// <summary>
        /// All label text is settled into locals before the first write, so the writing section
        /// never branches on language. A label that stays empty still produces a blank line
        /// wherever the writing section appends it unconditionally.
        /// </summary>
        public void BuildCommand(IReceiptWriter writer)
        {
            string CardTypeText;
            string ResponseText;
            string AccountTypeText;
            string TransactionTypeText = "";
            // Debit cards print INTERAC and AMEX prints in full, while any other card prints
            // CardName unchanged. The DEFAULT account check further down may still replace this
            // with FLASH.
            string CardNameText = CardType == "Debit" ? "INTERAC" : CardName == "AMEX" ? "AMERICAN EXPRESS" : CardName;
            string AccountTypeValue = "";
            string TitleText;
            string CardTypeLabel;
            string CardNumberText;
            string TransactionDateText;
            string ReferenceText;
            string AuthCodeText;
            string MerchantDuplicateCopyText;
            string VerifyByPinText = "";
            string DeclineText = "";
            string CardholderAgreementText = "";
            string ImportantRetainCopyText = "";
            string CardSwiped;
            string CardKeyed;
            string ChipCardMalfunctionText = "";
            string NoSignatureText;
            bool alreadySigned = false;
            // ResponseCode must be a plain integer string. int.Parse throws on null or other text,
            // and it does so before anything is written. Leading zeros are fine, so "027" becomes
            // 27 and counts as approved.
            int? responsecode= int.Parse(ResponseCode);
            // TvrTcacc wins when it is non-empty, and otherwise TvrArqc is printed.
            string tvrText = string.IsNullOrEmpty(TvrTcacc) ? TvrArqc : TvrTcacc;
            // French text is used only when the language is French and this is the holder copy. A
            // French merchant copy falls through to the English branch.
            if (LanguageCode == "French" && Type == "Holder")
            {
                TitleText = "RELEVE DE TRANSACTION";
                AccountTypeText = "COMPTE";
                CardTypeLabel = "Type de carte";
                CardNumberText = "NUMERO CARTE";
                TransactionDateText = "DATE/HEURE";
                ReferenceText = "NUMERO REF";
                AuthCodeText = "AUTOR #";
                MerchantDuplicateCopyText = "*** COPIE DU CLIENT ***";
                VerifyByPinText = "";
                CardSwiped = "CARTE A PUCE GLISSEE";
                CardKeyed = "CARTE A PUCE TAPEE";
                NoSignatureText = "OPERATION SANS SIGNATURE";

                // Only codes "04" and "00" get a French type. Any other code leaves TYPE blank,
                // unlike the English branch, which defaults to PURCHASE.
                if (TranscationType == "04")
                {
                    TransactionTypeText = "REMISE D’ACHAT";
                }
                else if (TranscationType == "00") {
                    TransactionTypeText = "ACHAT";
                }

                // Decline wording exists only for 991 and 990, and the writing section prints it
                // only for these same two codes.
                if (ResponseCode == "991")
                {
                    DeclineText = "CARTE RETIREE";
                }
                else if (ResponseCode == "990")
                {
                    DeclineText = "REFUSEE PAR LA CARTE";
                }

                // French account names cover only SAVINGS and CHEQUING. CREDIT or any other type
                // leaves the value empty, so the account line shows just the card name.
                if (AccountType == "SAVINGS")
                {
                    AccountTypeValue = "EPARGNE";
                }
                else if (AccountType=="CHEQUING")
                {
                    AccountTypeValue = "CHEQUE";
                }


                // Codes below 50 approve, e.g. 27. Codes 60, 99, 113, 990 and 991 count as not
                // completed. Anything else, e.g. 51 or 150, is a refusal.
                if (responsecode < 50)
                {
                    ResponseText = "APPROUVEE - MERCI";
                }
                else if (responsecode == 60 || responsecode == 990 || responsecode == 991 || responsecode == 113 || responsecode == 99)
                {
                    ResponseText = "OPERATION NON COMPLETEE";
                }
                else
                {
                    ResponseText = "OPERATION REFUSEE";
                }
                
                // The keep-your-copy notice is set only for CREDIT accounts. Otherwise an empty
                // line prints in its place at the end of the holder copy.
                if (AccountType == "CREDIT")
                {
                    ImportantRetainCopyText = "IMPORTANT - conserver cette copie pour vos dossiers";
                }
            }
            else
            {
                TitleText = "TRANSACTION RECORD";
                // PURCHASE is set first as the default, so codes other than 04 and 00 still print
                // as a purchase.
                TransactionTypeText = "PURCHASE";
                AccountTypeText = "ACCT";
                CardTypeLabel = "Card Type";
                CardNumberText = "CARD NUMBER";
                TransactionDateText = "DATE/TIME";
                ReferenceText = "REFERENCE #";
                AuthCodeText = "AUTHORIZATION #";
                CardSwiped = "CHIP CARD SWIPED";
                CardKeyed = "CHIP CARD KEYED";
                NoSignatureText = "NO SIGNATURE TRANSACTION";

                if (TranscationType == "04")
                {
                    TransactionTypeText = "REFUND";
                }
                else if (TranscationType == "00")
                {
                    TransactionTypeText = "PURCHASE";
                }
                // Flags an approved MasterCard merchant copy whose swipe indicator is Q. The
                // holder copy never gets this line.
                if (responsecode < 50 && CardType == "MasterCard" && SwipeIndicator == "Q" && Type == "Merchant")
                {
                    ChipCardMalfunctionText = "CHIP CARD MALFUNCTION";
                }
                if (ResponseCode == "991")
                {
                    DeclineText = "CARD REMOVED";
                }
                else if (ResponseCode == "990")
                {
                    DeclineText = "DECLINED BY CARD";
                }
                // English receipts show the account type only for debit cards. For other cards it
                // stays empty in the account line.
                if (CardType == "Debit")
                {
                    AccountTypeValue = AccountType;
                }
                if (Type == "Holder")
                {
                    MerchantDuplicateCopyText = "*** CUSTOMER COPY ***";
                    // VerifyByPinText stays empty on holder copies. If their CVM is P or B and the
                    // sale is approved, a blank line prints where the merchant copy shows VERIFIED
                    // BY PIN.
                    VerifyByPinText = "";
                    if (AccountType == "CREDIT")
                    {
                        ImportantRetainCopyText = "IMPORTANT - retain this copy for your records";
                    }
                }
                else
                {
                    MerchantDuplicateCopyText = "*** MERCHANT COPY ***";
                    // CVM P or B, or a non-debit card with swipe indicator C, sets the PIN text.
                    // It prints only when the CVM is P or B and the code is below 50, so the
                    // swipe-C case alone never reaches paper.
                    if ((CvmIndicator == "P" || CvmIndicator == "B") || (CardType != "Debit" && SwipeIndicator == "C"))
                    {
                        VerifyByPinText = "VERIFIED BY PIN";
                    }
                    // The agreement text applies to purchases with CVM B or S. It prints only
                    // beneath a signature line, and appears there as an empty line in every other
                    // case.
                    if ((CvmIndicator == "B" || CvmIndicator == "S") && TranscationType == "00")
                    {
                        CardholderAgreementText = "CARDHOLDER WILL PAY CARD ISSUER ABOVE AMOUNT PURSUANT TO CARDHOLDER AGREEMENT";
                    }
                }
                if (responsecode < 50)
                {
                    ResponseText = "APPROVED - THANK YOU";
                }
                else if (responsecode == 60 || responsecode == 990 || responsecode == 991 || responsecode == 113 || responsecode == 99)
                {
                    ResponseText = "TRANSACTION NOT COMPLETED";
                }
                else
                {
                    ResponseText = "TRANSACTION NOT APPROVED";
                }
            }
            // CardTypeText appears only in the Card Type line, which is written for debit cards
            // alone, so the non-debit value is not printed.
            if (CardType == "Debit")
            {
                CardTypeText = "Interac";
            }
            else {
                CardTypeText = CardType;
            }
            // Only the English debit path can make AccountTypeValue equal DEFAULT, because the
            // French branch yields EPARGNE, CHEQUE or empty. Such a receipt shows FLASH in place
            // of INTERAC.
            if (AccountTypeValue == "DEFAULT") {
                CardNameText = "FLASH";
            }
            // Emphasis is switched on here and is not switched off anywhere in this method.
            writer.BeginDocument();
            writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
            writer.AppendFontStyle(StarMicronics.StarIOExtension.FontStyleType.A);
            writer.AppendEmphasis(true);
            writer.Append(TitleText);
            writer.AppendLineFeed();
            // Each address line is skipped when null or empty, so the header shrinks rather than
            // leaving gaps.
            if (!string.IsNullOrEmpty(AddressOne))
            {
                writer.Append(AddressOne);
                writer.AppendLineFeed();
            }
            if (!string.IsNullOrEmpty(AddressTwo))
            {
                writer.Append(AddressTwo);
                writer.AppendLineFeed();
            }
            if (!string.IsNullOrEmpty(AddressThree))
            {
                writer.Append(AddressThree);
                writer.AppendLineFeed();
            }
            // The body switches to left-aligned font B, with centred dashes framing the account
            // and amount line.
            writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
            writer.AppendFontStyle(StarMicronics.StarIOExtension.FontStyleType.B);
            writer.AppendLineFeed();
            writer.Append(string.Format("TYPE: {0}", TransactionTypeText));
            writer.AppendLineFeed();
            writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
            writer.Append("----------");
            writer.AppendLineFeed();
            writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
            // Amount is printed exactly as given, without formatting. For example, ACCT, INTERAC,
            // CHEQUING and 12.50 give "ACCT: INTERAC  CHEQUING              $   12.50".
            writer.Append(string.Format("{0}: {1}  {2}              $   {3}", AccountTypeText, CardNameText, AccountTypeValue, Amount));
            writer.AppendLineFeed();
            writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
            writer.Append("----------");
            writer.AppendLineFeed();
            if (CardType == "Debit")
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                writer.Append(string.Format("{0}:              {1}", CardTypeLabel, CardTypeText));
                writer.AppendLineFeed();
            }
            // TranscationDate must not be null, because Replace is called on it directly. Dashes
            // become slashes, and the time follows after a space.
            var TransactionDateString = TranscationDate.Replace('-', '/');
            writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
            writer.Append(string.Format("{0}:            {1}", CardNumberText, CardNumber));
            writer.AppendLineFeed();
            writer.Append(string.Format("{0}:              {1}", TransactionDateText, TransactionDateString + " " + TranscationTime));
            writer.AppendLineFeed();
            // The reference is followed by the swipe indicator, with Q shown as C. For example,
            // reference 4711 with indicator Q prints "4711 C".
            writer.Append(string.Format("{0}:            {1} {2}", ReferenceText, Reference , SwipeIndicator == "Q" ? "C":SwipeIndicator ));
            writer.AppendLineFeed();
            writer.Append(string.Format("{0}:        {1}", AuthCodeText, AuthCode));
            writer.AppendLineFeed();
            // AppPreferredName wins over AppLabel. When only CardName is set, the condition still
            // passes and an empty line is written.
            if (!string.IsNullOrEmpty(AppLabel) || !string.IsNullOrEmpty(AppPreferredName) || !string.IsNullOrEmpty(CardName))
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                writer.Append(String.Format(!string.IsNullOrEmpty(this.AppPreferredName) ? (AppPreferredName) : (!string.IsNullOrEmpty(this.AppLabel) ? (AppLabel) : "")));
                writer.AppendLineFeed();
            }
            if (!string.IsNullOrEmpty(Aid))
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                writer.Append(String.Format(Aid));
                writer.AppendLineFeed();
            }
            // An all-zero TvrArqc suppresses this line even when TvrTcacc or Tsi has a value.
            if ((!string.IsNullOrEmpty(tvrText) || !string.IsNullOrEmpty(Tsi)) && TvrArqc != "0000000000")
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                writer.Append(tvrText + " " + Tsi);
                writer.AppendLineFeed();
            }
            if (!string.IsNullOrEmpty(CvmIndicator))
            {
                // Together these checks mean the PIN line appears only for approved transactions
                // with CVM P or B.
                if ((CvmIndicator == "P" || CvmIndicator == "B") && responsecode < 50)
                {
                    writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                    writer.Append(VerifyByPinText);
                    writer.AppendLineFeed();
                }
            }
            if (!string.IsNullOrEmpty(SwipeIndicator))
            {
                // Swipe indicators F and M add the swiped or keyed notice respectively, but only
                // on approved transactions.
                if (SwipeIndicator == "F" && responsecode < 50)
                {
                    writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                    writer.Append(CardSwiped);
                    writer.AppendLineFeed();
                }
            }
            if (!string.IsNullOrEmpty(SwipeIndicator))
            {
                if (SwipeIndicator == "M" && responsecode < 50)
                {
                    writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                    writer.Append(CardKeyed);
                    writer.AppendLineFeed();
                }
            }
            if (!string.IsNullOrEmpty(ChipCardMalfunctionText))
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                writer.Append(ChipCardMalfunctionText);
                writer.AppendLineFeed();
            }

            if (!string.IsNullOrEmpty(InvoiceNumber))
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                writer.Append("INVOICE NUMBER " + InvoiceNumber);
                writer.AppendLineFeed();
            }
            // FF/DT appears only on merchant copies of purchases, meaning transaction code 00.
            if (!string.IsNullOrEmpty(FFDT) && Type == "Merchant" && TranscationType == "00")
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                writer.Append("FF/DT " + FFDT);
                writer.AppendLineFeed();
            }
            writer.AppendLineFeed();
            // For 990 and 991, the decline reason and code replace the ISO/code line. The whole
            // signature section below is then skipped, so Amount is never parsed on these
            // receipts.
            if (ResponseCode == "991" || ResponseCode == "990")
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Left);
                writer.Append(String.Format(DeclineText + " - " + ResponseCode));
                writer.AppendLineFeed();
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
                writer.Append(string.Format("{0}", ResponseText));
                writer.AppendLineFeed();
            }
            else
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
                writer.Append(string.Format("{0}/{1}    {2}", ISO, ResponseCode, ResponseText));
                writer.AppendLineFeed();
                // CVM B or S on a CREDIT account marks the receipt as already signed on both
                // copies. Only the merchant copy gets the signature line and agreement text.
                if (CvmIndicator == "B" || CvmIndicator == "S")
                {
                    if (AccountType == "CREDIT")
                    {
                        alreadySigned = true;
                    }
                    if (Type == "Merchant" && AccountType == "CREDIT")
                    {
                        writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
                        writer.Append("X________________________________");
                        writer.AppendLineFeed();
                        writer.Append("SIGNATURE");
                        writer.AppendLineFeed();
                        writer.Append(CardholderAgreementText);
                        writer.AppendLineFeed();
                    }
                }
                // For swipe indicators T and H, Amount must parse as a decimal in the current
                // culture. At or below 100.00, e.g. 85.00, both copies say no signature is needed.
                // Above it, e.g. 150.00, only the merchant copy gets a signature line. Neither
                // happens when a CREDIT signature block was already handled.
                if (SwipeIndicator == "T" || SwipeIndicator == "H")
                {
                    if (decimal.Parse(Amount) <= 100.00M && !alreadySigned)
                    {
                        writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
                        writer.Append(NoSignatureText);
                        writer.AppendLineFeed();
                    }
                    else if (decimal.Parse(Amount) > 100.00M && Type == "Merchant" && !alreadySigned)
                    {
                        writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
                        writer.Append("X________________________________");
                        writer.AppendLineFeed();
                        writer.Append("SIGNATURE");
                        writer.AppendLineFeed();
                        writer.Append(CardholderAgreementText);
                        writer.AppendLineFeed();
                    }
               }
            }
            // Holder copies always get this line, which is empty unless the account is CREDIT.
            if (Type == "Holder")
            {
                writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
                writer.Append(ImportantRetainCopyText);
                writer.AppendLineFeed();
            }
            // The copy label closes every receipt, followed by a blank line, a paper cut and
            // EndDocument.
            writer.AppendAlignment(StarMicronics.StarIOExtension.AlignmentPosition.Center);
            writer.Append(MerchantDuplicateCopyText);
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.AppendCutPaper();
            writer.EndDocument();
        }
    }
}
