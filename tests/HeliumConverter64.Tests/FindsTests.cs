using HeliumConverter64.Classes;

namespace HeliumConverter64.Tests;

public class FindsTests
{
    [Fact]
    public void WmaVbrEntryGivesTheQualityItShows()
    {
        var settings = new EncoderSettings();
        for (var i = 0; i < settings.WmaVbrList.Count; i++)
        {
            settings.WmaVbrQuality = i;
            var shown = settings.WmaVbrList[i].Split(' ')[0];
            Assert.Equal(shown == "(Default)" ? "75" : shown, settings.WmaVbrActual.ToString());
        }
    }
}
