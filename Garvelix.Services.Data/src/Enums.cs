namespace Garvelix.Services.Data
{
    /// <summary>
    /// Licence levels of the website's price table (PaymentItem.LicenceLevel); Standard is the
    /// default of GetRenderCost.
    /// </summary>
    public enum LicenceLevels
    {
        Standard = 0
    }

    /// <summary>
    /// Currencies of the website's price table, in the order GetRenderCost passes them as int.
    /// </summary>
    public enum Currency
    {
        Sterling = 0,
        Dollars = 1,
        Euros = 2
    }
}
