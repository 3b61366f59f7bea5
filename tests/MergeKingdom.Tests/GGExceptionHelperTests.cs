/*
 * Checks how GGExceptionHelper builds messages: the error code in brackets, then either the code
 * table text or the given format text with its arguments.
 */
using BrataRen.Framework.Core;
using Xunit;

public class GGExceptionHelperTests
{
    [Fact]
    public void MessagesComeFromTheCodeTableOrTheGivenText()
    {
        GGException known = GGExceptionHelper.CreateException(10002, typeof(string), new[] { "Audio" });
        Assert.Equal("[10002] Service \"Audio\" is not ready yet. [source:System.String]", known.Message);
        Assert.Equal(10002, known.ErrorCode);

        Assert.Equal("[99] [message_not_defined]", GGExceptionHelper.CreateException(99, typeof(string), new[] { "x" }).Message);
        Assert.Equal("[5] seat 7 taken", GGExceptionHelper.CreateException(5, "seat {0} taken", new[] { "7" }).Message);
        // A null text gives an empty message, the not-defined marker and the listed arguments.
        Assert.Equal("[5]  [message_not_defined] [args:a, b]", GGExceptionHelper.CreateException(5, (string)null, new[] { "a", "b" }).Message);
    }
}
