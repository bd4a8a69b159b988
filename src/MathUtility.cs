public static class MathUtility
{
    /// <summary>
    /// A whole number from min to max, both included.
    /// </summary>
    public static int GetRandom(int min, int max)
    {
        return UnityEngine.Random.Range(min, max + 1);
    }
}
