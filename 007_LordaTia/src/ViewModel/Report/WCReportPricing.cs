using EvviRel.AppBase.Model;

namespace LordaTia.ViewModel.Report
{
    /// <summary>
    /// Report totals. The Italian field comments give each meaning: spare parts, labour, VAT,
    /// discounts and the discounted net and gross totals.
    /// </summary>
    public class WCReportPricing : BindableBase
    {
        // totale imponibile dei ricambi senza sconto
        private decimal _totalUnvariableNetPrice;

        // totale imponibile del lavoro
        private decimal _totalVariableNetPrice;

        // totale con IVA
        private decimal _totalGrossPrice;

        // totale imponibile
        private decimal _totalNetPrice;

        // sconto del totale ricambi
        private decimal _totalMaterialDiscountNetto;

        // Totale materiali senza Sconto come Radio
        private decimal _totalMaterialsPriceNoDiscount;

        // sconto aggiuntivo che si da in post-vendita
        private decimal _totalAdditionalDiscount;

        // sconto totale composto di sconto ricambio e aggiuntivo
        private decimal _totalDiscount;

        // totale con sconto (tutti gli sconti non penalizzati a ricambi GIIC2) imponibile
        private decimal _totalWithDiscountAndNetto;

        // totale iva (tutti gli sconti non penalizzati a ricambi GIIC2)
        private decimal _totalVATValue;

        // totale con sconto (tutti gli sconti non penalizzati a ricambi GIIC2) con iva
        private decimal _totalWithDiscountAndGross;

        /// <summary>
        /// Net total of spare parts before any discount.
        /// </summary>
        public decimal TotalUnvariableNetPrice
        {
            get => _totalUnvariableNetPrice;
            set => SetProperty(ref _totalUnvariableNetPrice, value, nameof(TotalUnvariableNetPrice));
        }

        /// <summary>
        /// Net total of labour.
        /// </summary>
        public decimal TotalVariableNetPrice
        {
            get => _totalVariableNetPrice;
            set => SetProperty(ref _totalVariableNetPrice, value, nameof(TotalVariableNetPrice));
        }

        public decimal TotalGrossPrice
        {
            get => _totalGrossPrice;
            set => SetProperty(ref _totalGrossPrice, value, nameof(TotalGrossPrice));
        }

        public decimal TotalNetPrice
        {
            get => _totalNetPrice;
            set => SetProperty(ref _totalNetPrice, value, nameof(TotalNetPrice));
        }

        /// <summary>
        /// Discount taken on the spare parts total.
        /// </summary>
        public decimal TotalMaterialDiscountNetto
        {
            get => _totalMaterialDiscountNetto;
            set => SetProperty(ref _totalMaterialDiscountNetto, value, nameof(TotalMaterialDiscountNetto));
        }

        public decimal TotalMaterialsPriceNoDiscount
        {
            get => _totalMaterialsPriceNoDiscount;
            set => SetProperty(ref _totalMaterialsPriceNoDiscount, value, nameof(TotalMaterialsPriceNoDiscount));
        }

        /// <summary>
        /// Extra discount granted after the sale, kept apart from the parts discount.
        /// </summary>
        public decimal TotalAdditionalDiscount
        {
            get => _totalAdditionalDiscount;
            set => SetProperty(ref _totalAdditionalDiscount, value, nameof(TotalAdditionalDiscount));
        }

        /// <summary>
        /// Parts discount plus the additional discount.
        /// </summary>
        public decimal TotalDiscount
        {
            get => _totalDiscount;
            set => SetProperty(ref _totalDiscount, value, nameof(TotalDiscount));
        }

        /// <summary>
        /// Discounted net total, with discounts not applied to GIIC2 parts.
        /// </summary>
        public decimal TotalWithDiscountAndNetto
        {
            get => _totalWithDiscountAndNetto;
            set => SetProperty(ref _totalWithDiscountAndNetto, value, nameof(TotalWithDiscountAndNetto));
        }

        public decimal TotalVATValue
        {
            get => _totalVATValue;
            set => SetProperty(ref _totalVATValue, value, nameof(TotalVATValue));
        }

        /// <summary>
        /// Discounted total including VAT, with the same GIIC2 rule.
        /// </summary>
        public decimal TotalWithDiscountAndGross
        {
            get => _totalWithDiscountAndGross;
            set => SetProperty(ref _totalWithDiscountAndGross, value, nameof(TotalWithDiscountAndGross));
        }
    }
}
