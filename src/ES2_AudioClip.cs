/*
 * Serializes a Unity AudioClip for ES2. Write stores a field count, then the clip's name, sample
 * count, channel count and frequency, then all sample data as floats. Read takes fields in that
 * same order and creates the clip when it reaches the fifth field.
 */
using System;
using System.ComponentModel;

[EditorBrowsable (EditorBrowsableState.Never)]
public sealed class ES2_AudioClip : ES2Type {
	public ES2_AudioClip () : base (typeof (UnityEngine.AudioClip)) {
		key = 25;
	}

	public override void Write (object data,ES2Writer writer) {
		var val = (UnityEngine.AudioClip) data;
		// Field count read back by Read; the four header values and the sample data make five
		// fields.
		writer.writer.Write ((Byte) 5);
		// Interleaved samples for all channels. For example, 44100 samples in stereo need 88200
		// floats.
		var d = new float[val.samples * val.channels];
		val.GetData (d,0);
		writer.writer.Write (val.name);
		writer.writer.Write (val.samples);
		writer.writer.Write (val.channels);
		writer.writer.Write (val.frequency);
		writer.Write<float> (d);
	}

	public override object Read (ES2Reader reader) {
		UnityEngine.AudioClip val = null;
		string name = string.Empty;
		int samples = 0;
		int channels = 0;
		int frequency = 0;
		int count = reader.reader.ReadByte ();
		for (int index = 0; index < count; index++) {
			switch (index) {
			case 0:
				name = reader.reader.ReadString ();
				break;
			case 1:
				samples = reader.reader.ReadInt32 ();
				break;
			case 2:
				channels = reader.reader.ReadInt32 ();
				break;
			case 3:
				frequency = reader.reader.ReadInt32 ();
				break;
			case 4:
				// The clip is only created here, after all four header fields, so a count below 5
				// returns null.
				val = UnityEngine.AudioClip.Create (name,samples,channels,frequency,false);
				val.SetData (reader.ReadArray<float> (new ES2_float ()),0);
				break;
			default:
				return val;
			}
		}
		return val;
	}

}
