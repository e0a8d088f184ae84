// Stand-in for the device's app store billing: no payment can be taken here, so every purchase answers unpaid on the next frame, unless a test's own call (TestSetPaid) lets the store take payment.
using System;
using UnityEngine;

public static class StoreBilling
{
    private static bool _paid;

    public static void TestSetPaid(bool paid)
    {
        _paid = paid;
    }

    public static void Purchase(string productId, Action<string, string> onPaid, Action<string> onUnpaid)
    {
        bool paid = _paid;
        string orderId = Guid.NewGuid().ToString("N");
        string receipt = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\"}";
        EngineLoop.Post(() =>
        {
            if (paid)
            {
                onPaid(orderId, receipt);
            }
            else
            {
                onUnpaid("unpaid");
            }
        });
    }
}
