/*
 * A plain mutable record of one sprite's texture, position, rotation, speed, origin, tint and
 * alive flag, whose public fields Game1 reads and writes directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Spazio3D
{
    public class Oggetto
    {
        public Texture2D texture = null;
        public Vector2 posizione = Vector2.Zero;
        public float direzione = 0; // denominato AngoloDiRotazione
        public float velocità = 0;
        public Vector2 origine = Vector2.Zero;
        public Color colore = Color.White;
        public bool vivo = false;
        public int vite = 2;
    }
}
