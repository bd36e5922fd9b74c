using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>AddBend and ES2_AudioClip, which no screen reaches, and the vector strings under a German culture: run in this process through
/// the engine stand-in.</summary>
public class ComponentTests
{
    [Fact]
    public void AddBendGivesItsObjectABendWithTheLengthFromTheColliderBounds()
    {
        GameObject withCollider = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // The y scale of 4 does not show in the expected length of 1 below, so the length is the
        // unscaled size.
        withCollider.transform.localScale = new Vector3(1, 4, 1);
        withCollider.AddComponent<AddBend>();
        GameObject meshOnly = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // Without its BoxCollider this cube takes the mesh-only path, and the last check shows
        // that none is added back.
        UnityEngine.Object.DestroyImmediate(meshOnly.GetComponent<BoxCollider>());
        meshOnly.transform.position = new Vector3(0, 3, 0);
        meshOnly.AddComponent<AddBend>();
        Engine.Frame();

        Bend bend = withCollider.transform.Find("MyBend").GetComponent<Bend>();
        Assert.Same(withCollider, bend.moves[0]);
        Assert.Equal(1f, bend.length, 4);
        // placed above the origin: the object's height, not its top in world space
        Bend other = meshOnly.transform.Find("MyBend").GetComponent<Bend>();
        Assert.Equal(1f, other.length, 4);
        Assert.Null(meshOnly.GetComponent<Collider>());
    }

    [Fact]
    public void AudioClipWrittenThroughES2ReadsBackWithItsSamples()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
        // 3 samples of 2 channels hold exactly the 6 floats set below and read back.
        AudioClip clip = AudioClip.Create("Klick", 3, 2, 44100, false);
        clip.SetData(new float[] { 0.1f, -0.2f, 0.3f, -0.4f, 0.5f, -0.6f }, 0);
        using (ES2Writer writer = ES2Writer.Create(path))
        {
            writer.Write(clip, "clip");
            writer.Save(false);
        }
        using (ES2Reader reader = ES2Reader.Create(path))
        {
            AudioClip back = reader.Read<AudioClip>("clip");
            float[] samples = new float[6];
            back.GetData(samples, 0);
            Assert.Equal("Klick", back.name);
            Assert.Equal(new[] { 3, 2, 44100 }, new[] { back.samples, back.channels, back.frequency });
            Assert.Equal(new float[] { 0.1f, -0.2f, 0.3f, -0.4f, 0.5f, -0.6f }, samples);
        }
    }

    [Fact]
    public void VectorStringsReadBackUnderAGermanCulture()
    {
        CultureInfo before = Thread.CurrentThread.CurrentCulture;
        // German formats 10.05 as "10,05", which would clash with the commas between components;
        // the expected string keeps dots.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Helper helper = new GameObject("Helper").AddComponent<Helper>();
            string s = helper.VectorArrayToString(new[] { new Vector3(10.05f, 50.6f, 5), new Vector3(-1.5f, 0, 2.25f) });
            Assert.Equal("10.05,50.6,5$-1.5,0,2.25", s);
            Vector3[] back = helper.StringToVectorArray(s);
            Assert.True(back[0].Equals(new Vector3(10.05f, 50.6f, 5)) && back[1].Equals(new Vector3(-1.5f, 0, 2.25f)));
        }
        finally
        {
            // Restored so that later tests on this thread see the former culture.
            Thread.CurrentThread.CurrentCulture = before;
        }
    }
}
