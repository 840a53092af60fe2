/// <summary>
/// Base class for matchers that carry a score.
/// </summary>
internal abstract class ScoredMatcher
{
    private readonly double _score;

    /// <summary>
    /// Determines whether the specified text matches.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <returns><c>true</c> if the text matches; otherwise, <c>false</c>.</returns>
    public abstract bool Matches(string text);

    /// <summary>
    /// Initializes a new instance of the <see cref="ScoredMatcher"/> class.
    /// </summary>
    /// <param name="score">The score.</param>
    protected ScoredMatcher(double score)
    {
        _score = score;
    }

    /// <summary>
    /// Gets the score.
    /// </summary>
    /// <value>The score.</value>
    public double Score
    {
        get { return _score; }
    }
}
