using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// The single required field is the payment intent identifier, so an empty request fails
/// validation.
/// </summary>
public class FinanceRequest
{
    /// <summary>
    ///     Identifiant client per session to follow lifecycle transaction
    ///     Generate at frontend side
    ///     From Stripe API see https://docs.stripe.com/payments/quickstart?lang=dotnet#create-payment-intent
    /// </summary>
    [Required]
    public string PaymentIntentId { get; set; }

    /// <summary>
    ///     Amount in the currency's smallest unit (cents)
    /// </summary>
    public int Amount { get; set; }

    public string Currency { get; set; }

    /// <summary>
    ///     PaymentMethod value
    /// </summary>
    public int? PaymentProvider { get; set; }

    public string PaymentType { get; set; }
}
