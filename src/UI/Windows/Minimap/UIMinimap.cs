/*
 * Renders the minimap from two server messages. MapData draws fixed-colour tiles into a 512×512
 * background texture. Each ReplicateMinimap message redraws the big map texture with that
 * background plus one quad per packed entity. It then centres a half-size window on the entry
 * whose size byte is 16, copies that window into the minimap texture and repositions the
 * navigation markers. _latestMinimapRect ties the render to marker placement, and Construct fills
 * the per-type texture and colour lookups once.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ConnectionManager;
using Game.Managers.TeamManager;
using Game.UI.Windows.Interfaces;
using Google.Protobuf;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.Minimap
{
    public class UIMinimap : MonoBehaviour, IWindow
    {
        /// <summary>
        /// Fallback colours by entity type, this one for entries whose size byte is 0 and the next
        /// for size bytes above 0; they apply only when the type has a size and no sprite.
        /// </summary>
        private readonly Dictionary<EntityType, Color> _enemyColors = new Dictionary<EntityType, Color>();
        private readonly Dictionary<EntityType, Color> _friendlyColors = new Dictionary<EntityType, Color>();
        /// <summary>
        /// One 1×1 texture per distinct colour, created on first use by GetTextureFromCache.
        /// </summary>
        private readonly Dictionary<Color, Texture2D> _textureColorCache = new Dictionary<Color, Texture2D>();
        /// <summary>
        /// Sprite and square draw size in pixels per type; a type with a size but no sprite falls
        /// back to a colour.
        /// </summary>
        private readonly Dictionary<EntityType, Texture2D> _textures = new Dictionary<EntityType, Texture2D>();
        private readonly Dictionary<EntityType, int> _textureSizes = new Dictionary<EntityType, int>();
        /// <summary>
        /// Normalized source window into the big map; width and height stay 0.5, so the minimap
        /// shows half of each axis, and only x and y move.
        /// </summary>
        private Rect _latestMinimapRect = new Rect(0.0f, 0.0f, 0.5f, 0.5f);

        /// <summary>
        /// Marker views laid over the minimap window, using the same slot scheme as the map window.
        /// </summary>
        [SerializeField] private Game.UI.Windows.MapWindow.MapWindowNavigationPoint[] _navigationPoints;

        /// <summary>
        /// Target of the MapData tile drawing; it is null until Construct, and ReplicateMinimap
        /// checks for that before copying it.
        /// </summary>
        private RenderTexture _backgroundTexture;
        /// <summary>
        /// Full-map entity render; replicated positions are used directly as pixel coordinates in
        /// it.
        /// </summary>
        [SerializeField] private RenderTexture _bigMapRenderTexture;
        private ConnectionManager _connectionManager;
        [SerializeField] private RenderTexture _mapRenderTexture;

        public Texture2D CarTexture2D;
        public Texture2D LeaderTexture2D;
        public Texture2D MotorcycleTexture2D;
        public Texture2D MotorcycleWithCarrycotTexture2D;
        public Texture2D ScooterTexture2D;
        public Texture2D PoliceCarTexture2D;
        public Texture2D SnowMobileTexture2D;
        public Texture2D NighmareTexture2D;
        public Texture2D SecretChestTexture2D;
        public Texture2D FreeChestTexture2D;
        public Texture2D MinimapSantaTexture2D;

        private SignalBus _signalBus;
        private TeamNavigationManager _teamNavigationManager;

        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        [Inject]
        public void Construct(ConnectionManager connectionManager,
            WindowManager windowManager,
            SignalBus signalBus,
            TeamNavigationManager teamNavigationManager)
        {
            _teamNavigationManager = teamNavigationManager;
            _signalBus = signalBus;
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(MessageType.ReplicateMinimap, OnReplicateMinimap);
            _connectionManager.ListenMessage(MessageType.MapData, OnMapDataReceived);

            InitializeTextures();

            windowManager.RegisterWindow(this);

            // The 512×512 size matches the 512 scale that OnMapDataReceived applies to tile
            // positions.
            _backgroundTexture = RenderTexture.GetTemporary(512, 512);

            // Nightmare draws at its texture's full width and the others at half; e.g. a 32-pixel
            // car texture draws as a 16×16 quad.
            AddTexture(EntityType.Nightmare, NighmareTexture2D, NighmareTexture2D.width);
            AddTexture(EntityType.Car, CarTexture2D, CarTexture2D.width / 2);
            AddTexture(EntityType.Motorcycle, MotorcycleTexture2D, MotorcycleTexture2D.width / 2);
            AddTexture(EntityType.Scooter, ScooterTexture2D, ScooterTexture2D.width / 2);
            AddTexture(EntityType.PoliceCar, PoliceCarTexture2D, PoliceCarTexture2D.width / 2);
            AddTexture(EntityType.MotorcycleWithCarrycot, MotorcycleWithCarrycotTexture2D,
                MotorcycleWithCarrycotTexture2D.width / 2);
            AddTexture(EntityType.SnowMobile, SnowMobileTexture2D, SnowMobileTexture2D.width / 2);
            AddTexture(EntityType.SecretChest, SecretChestTexture2D, SecretChestTexture2D.width / 2);
            AddTexture(EntityType.FreeChest, FreeChestTexture2D, FreeChestTexture2D.width / 2);
            AddTexture(EntityType.Santa, MinimapSantaTexture2D, MinimapSantaTexture2D.width / 2);

            OnTeamNavigationUpdated();
            _signalBus.Subscribe<TeamNavigationUpdateSignal>(OnTeamNavigationUpdated);
        }

        private void OnMapDataReceived(NetworkMessage obj)
        {
            var content = (MapData) obj.Content;

            // Saves the active render target so rendering elsewhere is not redirected; it is
            // restored at the end.
            var currentRenderTexture = RenderTexture.active;
            RenderTexture.active = _backgroundTexture;
            // Clears to fully transparent black so only the tile quads add content.
            GL.Clear(true, true, new Color(0, 0, 0, 0));
            var cache = new Dictionary<uint, Texture2D>();
            var sizeCache = new Dictionary<uint, int>();
            var tileWidth = content.TileWidth;
            var tileHeight = content.TileHeight;
            var mapSizeWidth = content.Width;
            var mapSizeHeight = content.Height;

            // Only tile type codes added to this cache are drawn, each as a 2×2 quad of a fixed
            // colour; any other code is skipped.
            cache.Add(5, GetTexture(new Color(26f / 255, 81f / 255, 40f / 255)));
            sizeCache.Add(5, 2);
            cache.Add(124, GetTexture(new Color(26f / 255, 81f / 255, 40f / 255)));
            sizeCache.Add(124, 2);
            cache.Add(69, GetTexture(new Color(26f / 255, 81f / 255, 40f / 255)));
            sizeCache.Add(69, 2);

            cache.Add(6, GetTexture(new Color(160f / 255, 160f / 255, 160f / 255)));
            sizeCache.Add(6, 2);
            cache.Add(70, GetTexture(new Color(160f / 255, 160f / 255, 160f / 255)));
            sizeCache.Add(70, 2);

            cache.Add(7, GetTexture(Color.yellow));
            sizeCache.Add(7, 2);
            cache.Add(71, GetTexture(Color.yellow));
            sizeCache.Add(71, 2);
            cache.Add(72, GetTexture(new Color(50f / 255, 50f / 255, 50f / 255)));
            sizeCache.Add(72, 2);

            cache.Add(127, GetTexture(new Color(100f / 255, 100f / 255, 0)));
            sizeCache.Add(127, 2);

            // Map extent in the same 0.01-scaled units as tile positions; the width includes one
            // extra tile.
            var realWidth = (mapSizeWidth + 1) * tileWidth * 0.01f;
            var realHeight = (mapSizeHeight) * tileHeight * 0.01f;

            for (var i = 0; i < content.Ty.Count; i++)
            {
                if (cache.ContainsKey(content.Ty[i]))
                {
                    var posX = content.X[i] * 0.01f;
                    // Y is measured back from the map's full height before scaling, so it runs
                    // opposite to X.
                    var posY = ((float) (mapSizeHeight * tileHeight) - (float) content.Y[i]) * 0.01f;

                    // Scales to the 512-pixel texture; e.g. Width 99 and TileWidth 100 give
                    // realWidth 100, and X = 5000 becomes 50 / 100 × 512 = 256.
                    posX = posX / realWidth * 512f;
                    posY = posY / realHeight * 512f;

                    DrawQuad(_backgroundTexture, posX, posY, sizeCache[content.Ty[i]], sizeCache[content.Ty[i]],
                        cache[content.Ty[i]]);
                }
            }

            RenderTexture.active = currentRenderTexture;
        }

        /// <summary>
        /// Indexer assignment, so a second call for the same type replaces the earlier sprite and
        /// size.
        /// </summary>
        private void AddTexture(EntityType ty, Texture2D texture, int size)
        {
            _textureSizes[ty] = size;
            _textures[ty] = texture;
        }

        /// <summary>
        /// Structure types get a 7-pixel size but no sprite, so they draw as coloured squares. Farm
        /// has colours but no size, so it falls to the plain 8-pixel square. Sized types missing
        /// from the enemy table, such as Chest, draw as the 8-pixel red square when the size byte
        /// is 0.
        /// </summary>
        private void InitializeTextures()
        {
            _textureSizes.Add(EntityType.WoodWall, 7);
            _textureSizes.Add(EntityType.RockWall, 7);
            _textureSizes.Add(EntityType.WoodDoor, 7);
            _textureSizes.Add(EntityType.ChickenFarm, 7);
            _textureSizes.Add(EntityType.GoldWall, 7);
            _textureSizes.Add(EntityType.FireWatcherTower, 7);
            _textureSizes.Add(EntityType.ArcherTower, 7);
            _textureSizes.Add(EntityType.ArcherMannequin, 7);
            _textureSizes.Add(EntityType.KnightMannequin, 7);
            _textureSizes.Add(EntityType.Tower, 7);
            _textureSizes.Add(EntityType.Heartstone, 7);
            _textureSizes.Add(EntityType.Chest, 7);
            _textureSizes.Add(EntityType.Bonfire, 7);
            _textureSizes.Add(EntityType.Diamond, 7);

            _friendlyColors.Add(EntityType.WoodWall, Color.white);
            _friendlyColors.Add(EntityType.RockWall, Color.white);
            _friendlyColors.Add(EntityType.WoodDoor, Color.white);
            _friendlyColors.Add(EntityType.ChickenFarm, Color.white);
            _friendlyColors.Add(EntityType.GoldWall, Color.white);
            _friendlyColors.Add(EntityType.FireWatcherTower, Color.white);
            _friendlyColors.Add(EntityType.ArcherTower, Color.white);
            _friendlyColors.Add(EntityType.ArcherMannequin, Color.white);
            _friendlyColors.Add(EntityType.KnightMannequin, Color.white);
            _friendlyColors.Add(EntityType.Tower, Color.white);

            _friendlyColors.Add(EntityType.Heartstone, Color.yellow);
            _friendlyColors.Add(EntityType.Farm, Color.yellow);
            _friendlyColors.Add(EntityType.Chest, Color.yellow);
            _friendlyColors.Add(EntityType.Diamond, Color.magenta);
            _friendlyColors.Add(EntityType.Bonfire, Color.yellow);

            var brownColor = new Color(1f, 0.5f, 0.5f);
            _enemyColors.Add(EntityType.WoodWall, brownColor);
            _enemyColors.Add(EntityType.RockWall, brownColor);
            _enemyColors.Add(EntityType.WoodDoor, brownColor);
            _enemyColors.Add(EntityType.Tower, brownColor);
            _enemyColors.Add(EntityType.Heartstone, brownColor);
            _enemyColors.Add(EntityType.Farm, brownColor);
            _enemyColors.Add(EntityType.Diamond, Color.magenta);
        }

        /// <summary>
        /// A single-pixel texture that DrawTexture stretches to any quad size; Apply uploads the
        /// pixel to the GPU.
        /// </summary>
        private static Texture2D GetTexture(Color color)
        {
            var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture.SetPixel(0, 0, color);
            texture.Apply();

            return texture;
        }

        /// <summary>
        /// Loads its own pixel matrix, with y = 0 at the top, on the active target, then turns the
        /// caller's bottom-up y into the rect's top edge; e.g. y = 384 with height 2 on 512 gives a
        /// top of 127.
        /// </summary>
        private static void DrawQuad(RenderTexture renderTexture, float x, float y, float width, float height,
            Texture2D texture)
        {
            GL.PushMatrix();
            GL.LoadPixelMatrix(0f, renderTexture.width, renderTexture.height, 0f);

            Graphics.DrawTexture(
                new Rect(x - width / 2f, renderTexture.height - (y + height / 2f),
                    width, height),
                texture
            );
            GL.PopMatrix();
        }

        /// <summary>
        /// Sets neither a pixel matrix nor a render target, so it has to run inside
        /// OnReplicateMinimap's big-map matrix. The centre is clamped so the whole quad stays on
        /// the big map; e.g. width 8 at x = 2 moves to x = 4, and at x = 510 on a 512-wide map to
        /// 508.
        /// </summary>
        private void DrawQuad(float x, float y, float width, float height, Color color)
        {
            if (x + width / 2f > _bigMapRenderTexture.width)
                x = Mathf.Floor(_bigMapRenderTexture.width - width / 2f);

            if (y + height / 2f > _bigMapRenderTexture.height)
                y = Mathf.Floor(_bigMapRenderTexture.height - height / 2f);

            if (x - width / 2f < 0)
                x = Mathf.Ceil(width / 2f);

            if (y - height / 2f < 0)
                y = Mathf.Ceil(height / 2f);

            Graphics.DrawTexture(
                new Rect(x - width / 2f, _bigMapRenderTexture.height - (y + height / 2f), width, height),
                GetTextureFromCache(color)
            );
        }

        private Texture GetTextureFromCache(Color color)
        {
            if (!_textureColorCache.ContainsKey(color))
            {
                _textureColorCache[color] = GetTexture(color);
            }

            return _textureColorCache[color];
        }

        /// <summary>
        /// Same clamping and bottom-up y as the colour overload, drawing the given texture instead.
        /// </summary>
        private void DrawQuad(float x, float y, float width, float height, Texture2D texture)
        {
            if (x + width / 2f > _bigMapRenderTexture.width)
                x = Mathf.Floor(_bigMapRenderTexture.width - width / 2f);

            if (y + height / 2f > _bigMapRenderTexture.height)
                y = Mathf.Floor(_bigMapRenderTexture.height - height / 2f);

            if (x - width / 2f < 0)
                x = Mathf.Ceil(width / 2f);

            if (y - height / 2f < 0)
                y = Mathf.Ceil(height / 2f);

            Graphics.DrawTexture(
                new Rect(x - width / 2f, _bigMapRenderTexture.height - (y + height / 2f),
                    width, height),
                texture
            );
        }

        private void OnDestroy()
        {
            // Null-conditional so an object destroyed before Construct does not throw.
            _connectionManager?.UnlistenMessage(MessageType.ReplicateMinimap, OnReplicateMinimap);
            _connectionManager?.UnlistenMessage(MessageType.MapData, OnMapDataReceived);
            _signalBus?.Unsubscribe<TeamNavigationUpdateSignal>(OnTeamNavigationUpdated);
        }

        /// <summary>
        /// Same slot filling as the map window, but each point is remapped into the current minimap
        /// window.
        /// </summary>
        private void OnTeamNavigationUpdated()
        {
            var points = _teamNavigationManager.GetPoints();
            for (var i = 0; i < _navigationPoints.Length; i++)
            {
                if (i < points.Count)
                {
                    var point = new Vector2(points[i].X, points[i].Y);
                    point = _teamNavigationManager.NormalizePoint(point);

                    // Divides by the window's fixed 0.5 size; e.g. x 0.6 with window x 0.25 gives
                    // 0.7, while points outside the window give values below 0 or above 1.
                    point.x = (point.x - _latestMinimapRect.x) / 0.5f;
                    point.y = (point.y - _latestMinimapRect.y) / 0.5f;
                    _navigationPoints[i].Toggle(true);
                    _navigationPoints[i].SetData(point.x, point.y, points[i].Name);
                }
                else
                {
                    _navigationPoints[i].Toggle(false);
                }
            }
        }

        private void OnReplicateMinimap(NetworkMessage obj)
        {
            // int.MaxValue means no entry with size byte 16 was found, in which case the window
            // keeps its previous position.
            var playerPositionX = int.MaxValue;
            var playerPositionY = int.MaxValue;

            var dataArray = ((ReplicateMinimap) obj.Content).Positions.ToByteArray();

            var currentRenderTexture = RenderTexture.active;
            RenderTexture.active = _bigMapRenderTexture;
            // Dark grey base, then the tile background drawn over it when that texture exists.
            GL.Clear(true, true, new Color(0.15f, 0.15f, 0.15f));

            GL.PushMatrix();
            GL.LoadPixelMatrix(0f, _bigMapRenderTexture.width, _bigMapRenderTexture.height, 0f);
            if (_backgroundTexture != null)
            {
                Graphics.DrawTexture(
                    new Rect(0f, 0f, _bigMapRenderTexture.width, _bigMapRenderTexture.height),
                    _backgroundTexture
                );
            }

            // Each entry is 7 bytes: big-endian 16-bit x and y in big-map pixels, then type, size
            // and id bytes; e.g. x bytes 1 and 44 give 1 × 256 + 44 = 300.
            for (var i = 0; i < dataArray.Length; i += 7)
            {
                var posX = dataArray[i] << 8 | dataArray[i + 1];
                var posY = dataArray[i + 2] << 8 | dataArray[i + 3];
                var ty = (EntityType) dataArray[i + 4];
                var size = dataArray[i + 5];
                var id = dataArray[i + 6];
                // When several entries have size 16, the last one sets the followed position.
                if (size == 16)
                {
                    playerPositionX = posX;
                    playerPositionY = posY;
                }

                // Draw choice in order: a nonzero id uses the leader sprite, and size 16 draws a
                // 12-pixel light green square. Otherwise the type's sprite is used, then its
                // colour from the friendly table (size above 0) or enemy table (size 0), then an
                // 8-pixel green or red square.
                if (id > 0)
                    DrawQuad(posX, posY, LeaderTexture2D.width, LeaderTexture2D.height, LeaderTexture2D);
                else if (size > 0)
                {
                    if (size == 16)
                        DrawQuad(posX, posY, 12, 12, new Color(0.2f, 1f, 0.2f));
                    else if (_textureSizes.ContainsKey(ty) && _textures.ContainsKey(ty))
                        DrawQuad(posX, posY, _textureSizes[ty], _textureSizes[ty], _textures[ty]);
                    else if (_friendlyColors.ContainsKey(ty) && _textureSizes.ContainsKey(ty))
                        DrawQuad(posX, posY, _textureSizes[ty], _textureSizes[ty], _friendlyColors[ty]);
                    else
                        DrawQuad(posX, posY, 8, 8, Color.green);
                }
                else
                {
                    if (_textureSizes.ContainsKey(ty) && _textures.ContainsKey(ty))
                        DrawQuad(posX, posY, _textureSizes[ty], _textureSizes[ty], _textures[ty]);
                    else if (_enemyColors.ContainsKey(ty) && _textureSizes.ContainsKey(ty))
                        DrawQuad(posX, posY, _textureSizes[ty], _textureSizes[ty], _enemyColors[ty]);
                    else
                        DrawQuad(posX, posY, 8, 8, Color.red);
                }
            }

            RenderTexture.active = _mapRenderTexture;

            if (playerPositionX < int.MaxValue && playerPositionY < int.MaxValue)
            {
                // Top-left of a 0.5-wide window centred on the followed point, clamped into
                // 0..0.5; e.g. on a 512-wide map x = 100 gives -0.055, clamped to 0, and x = 500
                // gives 0.727, pulled back to 0.5.
                var offsetX = playerPositionX / (float) _bigMapRenderTexture.width - 0.25f;
                if (offsetX < 0) offsetX = 0;
                else if (offsetX + 0.5f > 1) offsetX -= offsetX + 0.5f - 1f;
                var offsetY = playerPositionY / (float) _bigMapRenderTexture.height - 0.25f;
                if (offsetY < 0) offsetY = 0;
                else if (offsetY + 0.5f > 1) offsetY -= offsetY + 0.5f - 1f;
                _latestMinimapRect.x = offsetX;
                _latestMinimapRect.y = offsetY;
            }

            GL.PopMatrix();


            // The copy uses a pixel matrix for the minimap texture, a sourceRect in normalized
            // big-map coordinates and zero borders.
            GL.PushMatrix();
            GL.LoadPixelMatrix(0f, _mapRenderTexture.width, _mapRenderTexture.height, 0f);
            Graphics.DrawTexture(
                rect: new Rect(0f, 0f, _mapRenderTexture.width, _mapRenderTexture.height),
                texture: _bigMapRenderTexture,
                sourceRect: _latestMinimapRect,
                leftBorder: 0,
                rightBorder: 0,
                topBorder: 0,
                bottomBorder: 0);
            GL.PopMatrix();


            RenderTexture.active = currentRenderTexture;

            // Markers are repositioned after every update because the window may have moved.
            OnTeamNavigationUpdated();
        }
    }
}
