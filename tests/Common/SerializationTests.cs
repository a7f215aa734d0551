/*
 * Writes a project with Newtonsoft's JsonConvert and reads it back through the IJsonSerializer
 * that the common registrar wires up, then checks which track, EQ and time point values survive.
 * The same serializer must turn truncated, non-object, null and empty text into a
 * DeserializationException. A Color is checked for a round trip and for value equality.
 */
using Newtonsoft.Json;
using Playable.Common.DependencyInjection;
using Playable.Common.Serialization;
using Playable.Domain;
using Xunit;

namespace Playable.Tests.Common
{
    public class SerializationTests
    {
        /// <summary>
        /// Each call builds a new container filled by the common registrar, so the serializer is
        /// resolved as the program wires it.
        /// </summary>
        private static IJsonSerializer GetSerializer()
        {
            var container = new DependencyContainer();
            Playable.Common.DependencyRegistrar.RegisterDependencies(container);
            return container.Resolve<IJsonSerializer>();
        }

        [Fact]
        public void A_project_with_tracks_and_time_points_survives_a_round_trip()
        {
            var project = new Project { FilePath = "/p/a.playable" };
            var first = new Track { AbsolutePath = "/p/a.wav", RelativePath = "a.wav", Tempo = 0.75m, Pitch = -2m, EqIsActive = true };
            first.EqBands[3].Gain = 4.5f;
            first.TimePoints.Add(new TimePoint(1.5, "Verse"));
            first.TimePoints.Add(new TimePoint(12.25));
            project.Tracks.Add(first);
            project.Tracks.Add(new Track { RelativePath = "b.mp3", Gain = 0.5m });

            // ProjectService writes with JsonConvert and reads through IJsonSerializer.
            var json = JsonConvert.SerializeObject(project);
            var read = GetSerializer().Deserialize<Project>(json);

            // The FilePath set before writing comes back null: the round trip does not restore it.
            Assert.Null(read.FilePath);
            Assert.Equal(2, read.Tracks.Count);
            var track = read.Tracks[0];
            Assert.Equal(("/p/a.wav", "a.wav", 0.75m, -2m, true), (track.AbsolutePath, track.RelativePath, track.Tempo, track.Pitch, track.EqIsActive));
            // The EQ band array comes back at its full fixed length, and band 3 keeps the gain set
            // on it.
            Assert.Equal(Track.EqBandCount, track.EqBands.Length);
            Assert.Equal(4.5f, track.EqBands[3].Gain);
            // A time point made with only a position reads back with a null text.
            Assert.Collection(track.TimePoints,
                p => Assert.Equal((1.5, "Verse"), (p.Position, p.Text)),
                p => Assert.Equal((12.25, (string)null), (p.Position, p.Text)));
            Assert.Equal(("b.mp3", 0.5m), (read.Tracks[1].RelativePath, read.Tracks[1].Gain));
        }

        [Theory]
        [InlineData("{ \"Tracks\": [ ")]
        [InlineData("not json")]
        [InlineData("[1, 2]")]
        [InlineData("null")]
        [InlineData("")]
        public void Bad_text_throws_DeserializationException(string text)
        {
            // Every case must raise exactly DeserializationException, not a null result or another
            // exception type.
            Assert.Throws<DeserializationException>(() => GetSerializer().Deserialize<Project>(text));
        }

        [Fact]
        public void A_color_survives_a_round_trip_and_equals_its_original()
        {
            var color = new Color(0.75f, 0.12f, 0.24f, 1f);

            var read = JsonConvert.DeserializeObject<Color>(JsonConvert.SerializeObject(color));

            Assert.Equal(color, read);
            // Only alpha differs here, so equality compares alpha as well.
            Assert.NotEqual(new Color(0.75f, 0.12f, 0.24f, 0.5f), read);
        }
    }
}
