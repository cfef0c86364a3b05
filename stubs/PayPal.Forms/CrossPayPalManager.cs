// Stand-in for PayPal.Forms (not served here). There is no billing service on this device, so a
// purchase answers Error; only a test's own call to SetAnswer makes it answer Successful.
using System.Threading.Tasks;
using PayPal.Forms.Abstractions;

namespace PayPal.Forms.Abstractions
{
    public enum PayPalStatus
    {
        Cancelled,
        Successful,
        Error
    }

    public class PayPalItem
    {
        public PayPalItem(string name, decimal price, string currency)
        {
            Name = name;
            Price = price;
            Currency = currency;
        }

        public string Name { get; }
        public decimal Price { get; }
        public string Currency { get; }
    }

    public class PaymentResult
    {
        public PayPalStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}

namespace PayPal.Forms
{
    public class CrossPayPalManager
    {
        public static CrossPayPalManager Current { get; } = new CrossPayPalManager();

        PayPalStatus _answer = PayPalStatus.Error;

        public void SetAnswer(PayPalStatus answer)
        {
            _answer = answer;
        }

        public Task<PaymentResult> Buy(PayPalItem item, decimal tax)
        {
            var result = new PaymentResult { Status = _answer };
            if (_answer == PayPalStatus.Error)
            {
                result.ErrorMessage = "No billing service is available on this device.";
            }
            return Task.FromResult(result);
        }
    }
}
