/*
 * Raises a chosen exception after a delay, or on demand from the Inspector, to test the global
 * handler and the log file.
 */
using UnityEngine;

public class ExceptionThrowerTest : MonoBehaviour
{
    [SerializeField] private float delayBeforeThrow = 2f;
    [SerializeField] private bool throwOnStart = true;
    [SerializeField] private bool throwNullReference = true;
    [SerializeField] private bool throwDivideByZero = false;
    [SerializeField] private bool throwCustomException = false;

    private void Start()
    {
        if (throwOnStart)
        {
            // Invoke finds the method by name on this component and calls it once,
            // delayBeforeThrow seconds later.
            Invoke(nameof(ThrowTestException), delayBeforeThrow);
        }
    }

    private void ThrowTestException()
    {
        // Only the first enabled flag is used, checked in this order; with all three off the
        // method returns without throwing.
        if (throwNullReference)
        {
            string nullString = null;
            int length = nullString.Length; // This will throw NullReferenceException
        }
        else if (throwDivideByZero)
        {
            int zero = 0;
            int result = 10 / zero; // This will throw DivideByZeroException
        }
        else if (throwCustomException)
        {
            throw new System.InvalidOperationException("Test exception from ExceptionThrowerTest component");
        }
    }

    /// <summary>
    /// Throws straight away from the component's context menu, ignoring throwOnStart and the delay.
    /// </summary>
    [ContextMenu("Throw Exception Now")]
    public void ThrowExceptionNow()
    {
        ThrowTestException();
    }
}
