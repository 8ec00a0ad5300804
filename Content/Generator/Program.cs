/*
 * Generates the game's content files under an output root taken from the first argument or
 * Content/Generated. Main calls the helpers in a fixed sequence. Texture and Model build their
 * payloads and hand them to Xnb, which prepends the reader list and the XNB header, and for
 * textures LZ4-compresses the repeated pixel bytes. Mgfx builds the effect blob once and Main
 * wraps it in an XNB. The XACT settings file is written inline, and Bank writes each wave bank and
 * sound bank pair. Every file goes through Open, which depends on the root set at the start of
 * Main.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Numerics;
using System.Text;

namespace DualZone360.ContentGenerator
{
    /// <summary>
    /// Writes the game's placeholder content (textures, models and their effect, songs and XACT
    /// audio) in the layouts MonoGame 3.8.3 DesktopGL reads. The same bytes come out on every run.
    /// Run from the repository root: dotnet run --project Content/Generator
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Output root read by every Open call; Main must set it before anything is written.
        /// </summary>
        static string m_sRoot;

        static void Main(string[] args)
        {
            // A relative default resolves against the working directory, which is why the tool
            // runs from the repository root.
            m_sRoot = args.Length > 0 ? args[0] : "Content/Generated";

            // Textures: solid colours, alpha not premultiplied, as the game's sprites blend; the
            // billboards drawn over ships and the mist are see-through. Full-screen images match 1280x720.
            Texture("blank", 4, 4, 255, 255, 255, 255);
            Texture("gradient", 64, 64, 128, 128, 128, 255);
            Texture("Images/DualZoneScreen", 1280, 720, 16, 24, 64, 255);
            Texture("Images/CydeTec_big", 1280, 720, 0, 48, 40, 255);
            Texture("Images/Game_TrialCompleted", 1280, 720, 56, 16, 64, 255);
            Texture("Images/popup_small", 640, 240, 32, 40, 72, 255);
            Texture("Images/popup_big", 960, 700, 32, 40, 72, 255);
            Texture("Images/unknown_player", 64, 64, 160, 160, 160, 255);
            // Each award kind gets three tiers, suffixes 1 to 3, coloured like the bronze, silver
            // and gold level awards below.
            string[] kinds = { "completed_solo", "completed_coop", "panic_kills", "panic_time" };
            foreach (string kind in kinds)
            {
                Texture("Images/Awards/award_" + kind + "1", 128, 64, 205, 127, 50, 255);
                Texture("Images/Awards/award_" + kind + "2", 128, 64, 192, 192, 192, 255);
                Texture("Images/Awards/award_" + kind + "3", 128, 64, 255, 215, 0, 255);
            }
            Texture("Images/Awards/award_level_bronze", 64, 64, 205, 127, 50, 255);
            Texture("Images/Awards/award_level_silver", 64, 64, 192, 192, 192, 255);
            Texture("Images/Awards/award_level_gold", 64, 64, 255, 215, 0, 255);
            Texture("Particles2d/enemydie", 64, 64, 255, 255, 255, 255);
            Texture("Particles2d/explosion", 32, 32, 255, 255, 255, 255);
            Texture("Particles2d/billboard_nacimiento", 128, 128, 255, 255, 255, 96);
            Texture("Particles2d/billboard_nacimiento2", 128, 128, 255, 255, 255, 96);
            Texture("Particles2d/bruma", 512, 256, 255, 255, 255, 48);
            Texture("Particles2d/smoke", 32, 32, 255, 255, 255, 255);

            // Models: a profile of (radius, height) pairs turned about the Y axis. The first mesh's
            // bounding sphere gives the collision radius: ships 1.5, enemies 1 (times m_fScale).
            Model("Models/pista01", "mesh_base", 48, 80, 80, 80, 0, 0, 50, 0, 50, -1, 0, -1);
            Model("Models/pista02", "mesh_base", 48, 64, 64, 72, 0, 0, 50, 0, 50, -1, 0, -1);
            Model("Models/player01", "mesh", 3, 230, 40, 40, 0, 0.5f, 1.5f, 0, 0, -0.5f);
            Model("Models/player02", "mesh", 3, 40, 90, 240, 0, 0.5f, 1.5f, 0, 0, -0.5f);
            Model("Models/enemy_red", "mesh", 8, 255, 80, 80, 0, 1, 0.7f, 0.7f, 1, 0, 0.7f, -0.7f, 0, -1);
            Model("Models/enemy_blue", "mesh", 8, 80, 120, 255, 0, 1, 0.7f, 0.7f, 1, 0, 0.7f, -0.7f, 0, -1);
            Model("Models/enemy_sharpen", "mesh", 4, 148, 0, 211, 0, 0.4f, 1, 0, 0, -0.4f);
            Model("Models/sphere", "mesh", 12, 200, 200, 200, 0, 1, 0.5f, 0.87f, 0.87f, 0.5f, 1, 0, 0.87f, -0.5f, 0.5f, -0.87f, 0, -1);
            // Built once before the Xnb call, so the closure only copies finished bytes.
            byte[] mgfx = Mgfx();
            Xnb("Effects/placeholder", new[] { "EffectReader" }, 0, w =>
            {
                // No shared resources; the primary object uses reader 1, EffectReader, since
                // reader indices are 1-based and 0 means null. The blob follows as an Int32 length
                // and its raw bytes.
                w.Write7BitEncodedInt(0);
                w.Write7BitEncodedInt(1);
                w.Write(mgfx.Length);
                w.Write(mgfx);
            });

            // Songs point at one silent Ogg Vorbis file beside them, kept in the repository:
            // ffmpeg -f lavfi -i anullsrc=r=44100:cl=stereo -t 2 -c:a libvorbis -q:a 0
            //     -map_metadata -1 -fflags +bitexact -flags:a +bitexact Audio/silence.ogg
            foreach (string song in new[] { "Audio/DualMenu", "Audio/Dual01" })
            {
                // Readers are referred to by 1-based position: 1 is SongReader, 2 is Int32Reader.
                Xnb(song, new[] { "SongReader", "Int32Reader" }, 0, w =>
                {
                    w.Write7BitEncodedInt(0);
                    w.Write7BitEncodedInt(1);
                    w.Write("silence.ogg");
                    // The duration is a typed object tagged with reader 2; 2000 ms matches the
                    // two-second silent file.
                    w.Write7BitEncodedInt(2);
                    w.Write(2000);
                });
            }

            // XACT global settings: one category; the cue-instance variables that 3D cues need.
            using (BinaryWriter w = Open("Audio/DualZoneAudio.xgs"))
            {
                // Every field here is a literal for this one-category layout, so nothing is sized
                // or offset at run time.
                w.Write("XGSF"u8);
                w.Write((short)46); w.Write((short)42); w.Write((short)0); w.Write(0L); w.Write((byte)1);
                w.Write((short)1); w.Write((short)2); w.Write(0);
                w.Write((short)0); w.Write((short)0); w.Write((short)0);
                w.Write(0x4D); w.Write(0x57); w.Write(new byte[16]); w.Write(0x71); w.Write(0x79); w.Write(new byte[12]);
                w.Write((byte)255); w.Write(0); w.Write((byte)0); w.Write((short)-1); w.Write((byte)180); w.Write((byte)0);
                // The two variable records follow the name table order after the category:
                // Distance ranges 0 to float.MaxValue, OrientationAngle 0 to 180.
                w.Write((byte)0x0D); w.Write(0f); w.Write(0f); w.Write(float.MaxValue);
                w.Write((byte)0x0D); w.Write(0f); w.Write(0f); w.Write(180f);
                // Null-terminated names: the category first, then the two variables.
                w.Write("Default\0Distance\0OrientationAngle\0"u8);
            }
            // Each call writes Audio/<name>.xwb and Audio/<name>.xsb; the strings after the name
            // become that sound bank's cues.
            Bank("Interface", "Interface_OptionChange");
            Bank("Gameplay", "Gameplay_hit", "Gameplay_enemykilled");
        }

        /// <summary>
        /// The caller owns and must dispose the returned writer. Intermediate folders such as
        /// Images/Awards are created first, and File.Create truncates an existing file, so reruns
        /// overwrite.
        /// </summary>
        static BinaryWriter Open(string name)
        {
            string path = Path.Combine(m_sRoot, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new BinaryWriter(File.Create(path));
        }

        /// <summary>
        /// Writes an XNB: header, type readers, then what body writes (shared resource count,
        /// primary object, shared resources). When run is not 0 the last run bytes repeat the 4
        /// before them, and the body is LZ4-compressed as one literal run and one match.
        /// </summary>
        static void Xnb(string name, string[] readers, int run, Action<BinaryWriter> body)
        {
            // The payload is built in memory first because the header carries its size ahead of
            // the bytes.
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // Reader list: a count, then each full type name with version 0; body code refers to
            // these by 1-based index.
            w.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                w.Write("Microsoft.Xna.Framework.Content." + reader);
                w.Write(0);
            }
            body(w);
            byte[] data = ms.ToArray();

            using BinaryWriter f = Open(name + ".xnb");
            f.Write("XNBd"u8);
            f.Write((byte)5);
            if (run == 0)
            {
                f.Write((byte)0);
                // Flag 0 means uncompressed. The size counts the whole file, so 10 covers the
                // header: 4 magic bytes, version, flags and this Int32.
                f.Write(10 + data.Length);
                f.Write(data);
                return;
            }
            MemoryStream z = new MemoryStream();
            // Literals are everything before the repeated tail. For a 4x4 texture, run is 60, so
            // the literals end after the first pixel.
            int lit = data.Length - run;
            // Token 0xFF sets both nibbles to 15. The literal length continues as lit - 15, and
            // the match length, whose base is 4, continues as run - 19, so lit must be at least 15
            // and run at least 19.
            z.WriteByte(0xFF);
            Lz4Length(z, lit - 15);
            z.Write(data, 0, lit);
            // Match offset 4, little-endian. The copy from 4 bytes back overlaps its own output,
            // so the last 4 literal bytes repeat for run bytes.
            z.WriteByte(4);
            z.WriteByte(0);
            Lz4Length(z, run - 19);
            // Flag 0x40 marks LZ4; the file size adds 4 for the decompressed length written next.
            f.Write((byte)0x40);
            f.Write(14 + (int)z.Length);
            f.Write(data.Length);
            f.Write(z.ToArray());
        }

        static void Lz4Length(Stream z, int n)
        {
            // LZ4 length extension: one 255 byte per full 255, then the remainder. 41 gives one
            // byte 41, 600 gives 255, 255, 90, and exactly 255 ends with a 0 byte.
            for (; n >= 255; n -= 255)
            {
                z.WriteByte(255);
            }
            z.WriteByte((byte)n);
        }

        static void Texture(string name, int width, int height, byte r, byte g, byte b, byte a)
        {
            // Every pixel is identical, so everything after the first pixel's 4 bytes is the
            // repeat run. A 1280x720 image gives run 3,686,396, written as 14,456 bytes of 255
            // then 97.
            Xnb(name, new[] { "Texture2DReader" }, (width * height - 1) * 4, w =>
            {
                w.Write7BitEncodedInt(0);
                w.Write7BitEncodedInt(1);
                // Surface format 0 (Color), width, height, one mip level, then that level's byte
                // size and its RGBA bytes.
                w.Write(0); w.Write(width); w.Write(height); w.Write(1); w.Write(width * height * 4);
                for (int i = 0; i < width * height; i++)
                {
                    w.Write(r); w.Write(g); w.Write(b); w.Write(a);
                }
            });
        }

        /// <summary>
        /// A one-mesh model: the profile (radius, y pairs, top to bottom) turned through the given
        /// number of segments, flat-shaded, clockwise seen from outside, in one vertex colour.
        /// Its material references Effects/placeholder.
        /// </summary>
        static void Model(string name, string mesh, int segments, byte r, byte g, byte b, params float[] profile)
        {
            List<Vector3> verts = new List<Vector3>();
            float radius = 0;
            // Rotates profile point j (radius, y) to segment angle i. When i equals segments the
            // angle is a full turn, which lands back on angle 0 and closes the ring.
            Func<int, int, Vector3> at = (j, i) => new Vector3(profile[j] * MathF.Cos(MathF.Tau * i / segments),
                profile[j + 1], profile[j] * MathF.Sin(MathF.Tau * i / segments));
            for (int i = 0; i < segments; i++)
            {
                // Walks consecutive profile points; pairs j and j+2 give each quad's upper and
                // lower edges.
                for (int j = 0; j + 3 < profile.Length; j += 2)
                {
                    Vector3 v0 = at(j, i), v1 = at(j, i + 1), v2 = at(j + 2, i + 1), v3 = at(j + 2, i);
                    foreach (Vector3[] t in new[] { new[] { v0, v2, v1 }, new[] { v0, v3, v2 } })
                    {
                        // Face normal from the triangle's own edges. With this winding it points
                        // away from the axis; for the pista side at small angle θ it comes out
                        // along (sin θ, 0, 1 - cos θ).
                        Vector3 n = Vector3.Cross(t[2] - t[0], t[1] - t[0]);
                        // Where the profile touches the axis (radius 0), two corners coincide and
                        // the triangle has no area. It is dropped, so a cone tip or disc keeps one
                        // triangle per segment.
                        if (n.Length() < 1e-6f)
                        {
                            continue;
                        }
                        foreach (Vector3 v in t)
                        {
                            verts.Add(v);
                            // Position and normal alternate in verts. Each face writes its own
                            // three vertices, so no normal is averaged across faces.
                            verts.Add(Vector3.Normalize(n));
                            // The largest distance from the origin becomes the bounding-sphere
                            // radius. The ships get 1.5 from their (1.5, 0) point; the enemies get
                            // 1, since (0.7, 0.7) is only about 0.99.
                            radius = MathF.Max(radius, v.Length());
                        }
                    }
                }
            }
            // verts holds position and normal pairs, so halving it gives vertices. Each triangle
            // adds 3, so count / 3 is the triangle count.
            int count = verts.Count / 2;

            Xnb(name, new[] { "ModelReader", "StringReader", "VertexBufferReader", "VertexDeclarationReader",
                "IndexBufferReader", "EffectMaterialReader",
                "DictionaryReader`2[[System.String, mscorlib],[System.Object, mscorlib]]" }, 0, w =>
            {
                // Three shared resources (vertex buffer, index buffer, material); the primary
                // object is read by reader 1, ModelReader.
                w.Write7BitEncodedInt(3);
                w.Write7BitEncodedInt(1);
                // One root bone (identity), no parent, no children.
                w.Write(1u);
                // The bone name is a typed object; reader 2 is StringReader.
                w.Write7BitEncodedInt(2);
                w.Write("Root");
                foreach (float m in new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 })
                {
                    w.Write(m);
                }
                // Bone references are 1-based bytes, so 0 means no parent.
                w.Write((byte)0); w.Write(0u);
                // One mesh on the root bone, with one part using shared resources 1-3.
                w.Write(1);
                w.Write7BitEncodedInt(2);
                w.Write(mesh);
                // Parent bone 1 is the root bone written above.
                w.Write((byte)1);
                // The sphere is centred at the origin because the profile turns about the Y axis
                // through it.
                w.Write(0f); w.Write(0f); w.Write(0f); w.Write(radius);
                w.Write7BitEncodedInt(0);
                w.Write(1);
                // Vertex offset, vertex count, start index and primitive count for the single
                // part.
                w.Write(0); w.Write(count); w.Write(0); w.Write(count / 3);
                w.Write7BitEncodedInt(0);
                // Shared resource references, 1-based in the order written after the model: vertex
                // buffer, index buffer, material.
                w.Write7BitEncodedInt(1); w.Write7BitEncodedInt(2); w.Write7BitEncodedInt(3);
                // The model's root bone, again bone 1; the 0 after it is a null model tag.
                w.Write((byte)1);
                w.Write7BitEncodedInt(0);
                // Vertex buffer: Position, Normal (Vector3), Color; stride 28.
                w.Write7BitEncodedInt(3);
                // Stride 28 is 12 position, 12 normal and 4 colour bytes. Each element row is
                // offset, format, usage and usage index.
                w.Write(28); w.Write(3);
                w.Write(0); w.Write(2); w.Write(0); w.Write(0);
                w.Write(12); w.Write(2); w.Write(3); w.Write(0);
                w.Write(24); w.Write(4); w.Write(1); w.Write(0);
                w.Write((uint)count);
                for (int i = 0; i < verts.Count; i += 2)
                {
                    w.Write(verts[i].X); w.Write(verts[i].Y); w.Write(verts[i].Z);
                    w.Write(verts[i + 1].X); w.Write(verts[i + 1].Y); w.Write(verts[i + 1].Z);
                    w.Write(r); w.Write(g); w.Write(b); w.Write((byte)255);
                }
                // Index buffer: 16-bit, 0..count-1.
                w.Write7BitEncodedInt(5);
                // True selects 16-bit indices, which caps a model at 65,535 vertices. pista01 has
                // 4 triangles per segment over 48 segments, giving 576 vertices.
                w.Write(true);
                w.Write(count * 2);
                for (int i = 0; i < count; i++)
                {
                    w.Write((ushort)i);
                }
                // Effect material: the external effect and an empty parameter dictionary.
                w.Write7BitEncodedInt(6);
                // The path is relative to the model's folder, so a Models/ file resolves to
                // Effects/placeholder.
                w.Write("../Effects/placeholder");
                // Reader 7 is the dictionary; count 0 leaves the material with no parameters.
                w.Write7BitEncodedInt(7);
                w.Write(0);
            });
        }

        /// <summary>
        /// The models' effect in MGFX version 10 (OpenGL profile, GLSL 1.10), with the 10
        /// parameters the game sets. The base colour is the vertex colour; the light moves.
        /// </summary>
        static byte[] Mgfx()
        {
            // U[0..3] is WorldViewProj, U[4..7] WorldI, U[8..11] ViewI and U[12] g_LightPos, as
            // the constant buffer below lays them out. The eye is the origin through the view
            // inverse, and WorldI takes eye and light into object space, so lighting uses the
            // untransformed normal. The posFixup lines and the depth remap adapt clip space for
            // OpenGL.
            string vs = @"#ifdef GL_ES
precision highp float;
precision mediump int;
#endif
uniform vec4 vs_uniforms_vec4[13];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec4 vs_v2;
varying vec3 vN;
varying vec3 vL;
varying vec3 vE;
varying vec4 vC;
#define U vs_uniforms_vec4
void main()
{
	mat4 wi = mat4(U[4], U[5], U[6], U[7]);
	vec4 eye = vec4(0.0, 0.0, 0.0, 1.0) * mat4(U[8], U[9], U[10], U[11]);
	vN = vs_v1.xyz;
	vL = (U[12] * wi).xyz - vs_v0.xyz;
	vE = (eye * wi).xyz - vs_v0.xyz;
	vC = vs_v2;
	gl_Position = vs_v0 * mat4(U[0], U[1], U[2], U[3]);
	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
";
            // U[0] is g_LightCol, U[1] k_a, and U[2].x to .w are the four enable flags. With
            // g_NormalEnable off, diffuse is fixed at 0.5. Specular and the edge term scale with
            // their flags, and g_IllumEnable adds 0.25 to the lit base colour.
            string ps = @"#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif
uniform vec4 ps_uniforms_vec4[3];
varying vec3 vN;
varying vec3 vL;
varying vec3 vE;
varying vec4 vC;
#define U ps_uniforms_vec4
void main()
{
	vec3 n = normalize(vN);
	vec3 l = normalize(vL);
	vec3 e = normalize(vE);
	float d = U[2].x > 0.5 ? max(dot(n, l), 0.0) : 0.5;
	float s = U[2].y * 0.3 * pow(max(dot(reflect(-l, n), e), 0.0), 32.0);
	float r = U[2].z * 0.2 * pow(1.0 - max(dot(n, e), 0.0), 2.0);
	vec3 c = vC.rgb * (U[1].rgb + d * U[0].rgb + U[2].w * 0.25) + (s + r) * U[0].rgb;
	gl_FragColor = vec4(c, 1.0);
}
";
            // The key is an FNV-1a hash of the shader text, which also opens both shaders.
            uint key = 2166136261;
            // Hashes the UTF-16 code units of both texts, so the same source always yields the
            // same key.
            foreach (char c in vs + ps)
            {
                key = (key ^ c) * 16777619;
            }
            // Prepended after hashing, so the key covers only the shader bodies.
            vs = "// effect " + key + "\n" + vs;
            ps = "// effect " + key + "\n" + ps;

            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // Magic, version 10, profile 0, then the key.
            w.Write("MGFX"u8); w.Write((byte)10); w.Write((byte)0); w.Write(key);
            // Constant buffers as (parameter index, byte offset) pairs.
            w.Write(2);
            // 208 bytes is 13 vec4 registers. WorldViewProj (parameter 2) comes first to match
            // U[0..3], then WorldI, ViewI and g_LightPos at 64-byte steps.
            ConstantBuffer(w, "vs_uniforms_vec4", 208, 2, 0, 0, 64, 1, 128, 3, 192);
            // 48 bytes is 3 registers. g_LightCol and k_a take whole registers, and the four Bool
            // flags pack into the third at 4-byte steps, read in the shader as U[2].x to .w.
            ConstantBuffer(w, "ps_uniforms_vec4", 48, 4, 0, 5, 16, 6, 32, 7, 36, 8, 40, 9, 44);
            // Shaders; vertex attributes vs_v0.. by usage: Position 0, Normal 3, Color 1.
            w.Write(2);
            // The vertex shader uses constant buffer 0 and three attributes; the pixel shader uses
            // buffer 1 and none.
            Shader(w, true, vs, 0, 0, 3, 1);
            Shader(w, false, ps, 1);
            string[] names = { "WorldI", "ViewI", "WorldViewProj", "g_LightPos", "g_LightCol", "k_a",
                "g_NormalEnable", "g_SpecularEnable", "g_ReflectionEnable", "g_IllumEnable" };
            w.Write(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                // Matrix/Single 4x4, Vector/Single 1x4, Scalar/Bool 1x1; no annotations, default 0.
                int rows = i < 3 ? 4 : 1, columns = i < 6 ? 4 : 1;
                w.Write((byte)(i < 3 ? 2 : i < 6 ? 1 : 0)); w.Write((byte)(i < 6 ? 3 : 1));
                w.Write(names[i]); w.Write(""); w.Write(0);
                w.Write((byte)rows); w.Write((byte)columns); w.Write(0); w.Write(0);
                // Default value bytes, rows times columns times 4: 64 for a matrix, 16 for a
                // vector, 4 for a flag, all zero.
                w.Write(new byte[rows * columns * 4]);
            }
            // One technique, one pass: opaque blend, depth test and write, CullCounterClockwise.
            w.Write(1); w.Write("Placeholder"); w.Write(0); w.Write(1);
            // Pass P0, no annotations, binding vertex shader 0 and pixel shader 1.
            w.Write("P0"); w.Write(0); w.Write(0); w.Write(1);
            w.Write(true); w.Write(new byte[] { 0, 1, 0, 255, 255, 255, 255, 0, 1, 0, 15, 15, 15, 15 }); w.Write(-1);
            w.Write(true); w.Write(new byte[] { 0, 0, 0, 0, 1, 3, 1 }); w.Write(0);
            w.Write(new byte[] { 0, 0, 0, 0 }); w.Write(-1); w.Write((byte)0); w.Write(-1); w.Write(false);
            w.Write(true); w.Write((byte)2); w.Write(0f); w.Write((byte)0); w.Write(true); w.Write(false); w.Write(0f);
            w.Write("MGFX"u8);
            return ms.ToArray();
        }

        static void ConstantBuffer(BinaryWriter w, string name, short size, params int[] members)
        {
            // The member count is pairs / 2; each pair becomes an Int32 parameter index and a
            // UInt16 byte offset.
            w.Write(name); w.Write(size); w.Write(members.Length / 2);
            for (int i = 0; i < members.Length; i += 2)
            {
                w.Write(members[i]); w.Write((ushort)members[i + 1]);
            }
        }

        static void Shader(BinaryWriter w, bool vertex, string code, byte buffer, params byte[] usages)
        {
            // The length is a character count, and it equals the byte count only because the
            // shader text is ASCII.
            w.Write(vertex); w.Write(code.Length); w.Write(Encoding.ASCII.GetBytes(code));
            w.Write((byte)0); w.Write((byte)1); w.Write(buffer);
            w.Write((byte)usages.Length);
            for (int i = 0; i < usages.Length; i++)
            {
                // Attribute names follow their position, matching vs_v0 onward in the vertex
                // shader, with location i.
                w.Write("vs_v" + i); w.Write(usages[i]); w.Write((byte)0); w.Write((short)i);
            }
        }

        /// <summary>
        /// An XACT wave bank (one 100 ms silent mono 22050 Hz 16-bit PCM wave, bank name = name)
        /// and a sound bank whose simple cues all play it.
        /// </summary>
        static void Bank(string name, params string[] cues)
        {
            // Zero-padded to 64 bytes and written into both banks. A name longer than 64 UTF-8
            // bytes makes GetBytes throw.
            byte[] bankName = new byte[64];
            Encoding.UTF8.GetBytes(name, bankName);
            using (BinaryWriter w = Open("Audio/" + name + ".xwb"))
            {
                w.Write("WBND"u8); w.Write(46); w.Write(44);
                // Offset and length pairs. Each section starts where the previous ends (52 + 96 =
                // 148, 148 + 24 = 172), and the wave data sits at 2048 for 4410 bytes, that is
                // 2205 16-bit samples.
                foreach (int segment in new[] { 52, 96, 148, 24, 0, 0, 0, 0, 2048, 4410 })
                {
                    w.Write(segment);
                }
                w.Write(0); w.Write(1); w.Write(bankName); w.Write(24); w.Write(0); w.Write(4); w.Write(0); w.Write(0L);
                w.Write(2205 << 4); w.Write(0x810AC444u); w.Write(0); w.Write(4410); w.Write(0L);
                // Zero fill from the end of the 172-byte header up to 2048, then the 4410 silent
                // sample bytes.
                w.Write(new byte[2048 - 172 + 4410]);
            }
            // Cue entries start at 0xCA, right after the fixed header and the two name copies.
            // Each entry is 5 bytes, so sounds begin at 0xCA + 5n, and the 12-byte sound entries
            // end where the cue names start. For the two Gameplay cues, sounds start at 212 and
            // names at 236.
            int n = cues.Length, sounds = 0xCA + 5 * n;
            // Each name is null-terminated, in the order given; cue i points at sound i.
            byte[] cueNames = Encoding.UTF8.GetBytes(string.Join("\0", cues) + "\0");
            using (BinaryWriter w = Open("Audio/" + name + ".xsb"))
            {
                w.Write("SDBK"u8);
                w.Write((short)46); w.Write((short)43); w.Write((short)0); w.Write(0L); w.Write((byte)1);
                w.Write((short)n); w.Write((short)0); w.Write((short)0); w.Write((short)n);
                w.Write((byte)1); w.Write((short)n); w.Write((short)cueNames.Length); w.Write((short)0);
                w.Write(0xCA); w.Write(-1); w.Write(sounds + 12 * n); w.Write(-1); w.Write(-1); w.Write(-1);
                w.Write(0x8A); w.Write(-1); w.Write(-1); w.Write(sounds);
                w.Write(bankName);
                w.Write(bankName);
                for (int i = 0; i < n; i++)
                {
                    w.Write((byte)4); w.Write(sounds + 12 * i);
                }
                // Every sound entry is identical, so each cue plays the bank's single wave.
                for (int i = 0; i < n; i++)
                {
                    w.Write((byte)0); w.Write((short)0); w.Write((byte)180); w.Write((short)0);
                    w.Write((byte)0); w.Write((short)12); w.Write((short)0); w.Write((byte)0);
                }
                w.Write(cueNames);
            }
        }
    }
}
