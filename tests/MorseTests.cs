/*
 * Checks Morse decoding on its own, through MorseUnit's classing of keyed and silent durations and
 * its decoding of unit lists to text, and in play, through the events the player's morseCodeDevice
 * raises while ClassroomTests.Key keys it frame by frame.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MorseTests
{
    private static List<MorseUnit> Units(params float[] durations)
    {
        // Units alternate, keyed first: even positions are keyed, odd ones silent.
        return durations.Select((duration, i) => new MorseUnit(i % 2 == 0, duration)).ToList();
    }

    [Fact]
    public void DecodesLettersAtMidSpacesAndWordsAtLongSpaces()
    {
        // A keyed 0.15 is a dot and 0.45 a dash; the 0.45 silence ends A, 1.05 ends the word after
        // N, and the five closing dots give "? " at the list's end.
        var units = Units(0.15f, 0.15f, 0.45f, 0.45f, 0.45f, 0.15f, 0.15f, 1.05f,
            0.15f, 0.15f, 0.15f, 0.15f, 0.15f, 0.15f, 0.15f, 0.15f, 0.15f);
        Assert.Equal("AN ? ", MorseUnit.GetCharacters(units));
    }

    [Theory]
    [InlineData(true, 0.2f, MorseUnit.UnitType.dot)]
    [InlineData(false, 0.4f, MorseUnit.UnitType.midSpace)]
    [InlineData(true, 1f, MorseUnit.UnitType.dash)]
    [InlineData(false, 0.8f, MorseUnit.UnitType.longSpace)]
    public void ClassesAUnitByTheNearestOfOneThreeAndSevenShortDurations(bool state, float duration, MorseUnit.UnitType type)
    {
        // A 0.8 s silence is 0.25 from seven short units (1.05) but 0.35 from three (0.45), so it
        // is a long space.
        Assert.Equal(type, new MorseUnit(state, duration).ToType());
    }

    [Fact]
    public void TheKeyRaisesUnitsALetterAtAMidSpaceAndAWordAtALongSilence()
    {
        var key = Classroom.Build().player.morseCodeDevice;
        var units = new List<MorseUnit.UnitType>();
        var letters = "";
        var words = new List<string>();
        key.OnMorseUnit += unit => units.Add(unit.ToType());
        key.OnLetter += letter => letters += letter;
        key.OnWord += word => words.Add(word);

        ClassroomTests.Play(1.2f);
        ClassroomTests.Key(".-", 0.45f);
        ClassroomTests.Key(".", 1.2f);

        Assert.Equal(new[] { MorseUnit.UnitType.dot, MorseUnit.UnitType.dash, MorseUnit.UnitType.dot }, units);
        Assert.Equal("A", letters);
        Assert.Equal(new[] { "AE " }, words);
        Assert.Equal("AE", key.GetInput().Trim());
    }

    [Fact]
    public void ALongSilenceClosesOneWordAndClearForgetsWhatWasKeyed()
    {
        var key = Classroom.Build().player.morseCodeDevice;
        var units = 0;
        var words = new List<string>();
        key.OnMorseUnit += unit => units++;
        key.OnWord += word => words.Add(word);

        ClassroomTests.Play(1.2f);
        key.Clear();
        ClassroomTests.Key(".", 2f);
        ClassroomTests.Key(".", 0.15f);

        Assert.Equal(2, units);
        Assert.Equal(new[] { "E " }, words);
        Assert.Equal("E E ", key.GetInput());
    }
}
