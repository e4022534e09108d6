namespace PME.Services;

/// <summary>
/// UPMX_VENDOR_URL, when set (for example http://127.0.0.1:5099), replaces the scheme and host of
/// a vendor address; unset, the address stays as it is.
/// </summary>
internal static class VendorUrl
{
    public static string Apply(string address)
    {
        var vendorUrl = Environment.GetEnvironmentVariable("UPMX_VENDOR_URL");

        return string.IsNullOrWhiteSpace(vendorUrl)
            ? address
            : vendorUrl.TrimEnd('/') + new Uri(address).PathAndQuery;
    }
}
