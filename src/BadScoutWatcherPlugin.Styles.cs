/*
 * Builds the menu's look and draws its small shared controls. InitStyles runs at the start of
 * every menu pass and builds the window, bubble, button, tab, chip, heading, title, version and
 * toggle styles once, or again after stylesDirty is set; RebuildUIStyles rebuilds them at once
 * from the current theme colours (background, page, lists, buttons) and the main corner radius,
 * with nine-slice textures made by CreateRoundedTexture. The textures of the previous build are
 * destroyed and the replaced styles are dropped from the scaling tables. The drawing helpers here
 * are the checkbox toggle, the section heading, the title with its shadow and the UI size row.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin
    {
        /// <summary>
        /// The colour of the menu's top line: the picked "Menu top line" colour, or the accent
        /// colour before the entry is bound.
        /// </summary>
        private static Color MenuLineColor => ConfigMenuLineColor != null ? ConfigMenuLineColor.Value : MenuAccent;

        /// <summary>
        /// Returns the colour with its alpha replaced; red, green and blue are kept.
        /// </summary>
        private static Color WithAlpha(Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);

        /// <summary>
        /// A texture of the given size filled with the colour, with corners rounded by radius
        /// pixels: pixels outside the rounding get alpha 0, with a one-pixel soft edge. The radius
        /// is clamped to half the smaller side, and 0 gives a plain filled rectangle.
        /// </summary>
        private static Texture2D CreateRoundedTexture(int width, int height, Color color, int radius)
        {
            width = Mathf.Max(1, width);
            height = Mathf.Max(1, height);
            float r = Mathf.Clamp(radius, 0, Mathf.Min(width, height) / 2);
            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    float alpha = 1f;
                    if (r > 0f)
                    {
                        // Distance from the pixel centre to the inner rectangle shrunk by the
                        // radius; inside it the distance is 0 and the pixel is fully opaque.
                        float px = x + 0.5f, py = y + 0.5f;
                        float dx = px - Mathf.Clamp(px, r, width - r);
                        float dy = py - Mathf.Clamp(py, r, height - r);
                        alpha = Mathf.Clamp01(r - Mathf.Sqrt(dx * dx + dy * dy) + 0.5f);
                    }

                    pixels[y * width + x] = new Color(color.r, color.g, color.b, color.a * alpha);
                }
            }

            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;
            // HideAndDontSave keeps the texture alive across scene loads until it is destroyed.
            texture.hideFlags = HideFlags.HideAndDontSave;
            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Builds the menu styles when they don't exist yet or stylesDirty is set; otherwise does
        /// nothing.
        /// </summary>
        private void InitStyles()
        {
            if (windowStyle != null && !stylesDirty) return;
            RebuildUIStyles();
        }

        /// <summary>
        /// Rebuilds every menu style and texture from the current theme colours and main corner
        /// radius. Called after a theme colour, the menu opacity, the roundness, the UI size or
        /// the language changes.
        /// </summary>
        private void RebuildUIStyles()
        {
            stylesDirty = false;
            // The same 0–20 clamp and default of 8 as the window's top line; buttons and chips
            // are at most 8 px round so they stay round at their small height.
            int radius = ConfigCornerRadius != null ? Mathf.Clamp(ConfigCornerRadius.Value, 0, 20) : 8;
            int inner = Mathf.Min(radius, 8);
            Color background = ConfigBgColor != null ? ConfigBgColor.Value : new Color(0.1f, 0.1f, 0.12f, 0.95f);
            Color bubble = ConfigBubbleColor != null ? ConfigBubbleColor.Value : new Color(0.18f, 0.18f, 0.22f, 0.9f);
            Color button = ConfigButtonColor != null ? ConfigButtonColor.Value : new Color(0.207f, 0.207f, 0.253f, 1f);
            Color list = ConfigListColor != null ? ConfigListColor.Value : MenuAccent;
            Color listText = ContrastText(list);

            DestroyStyleTextures();
            windowBgTexture = SliceTexture(background, radius);
            bubbleBgTexture = SliceTexture(bubble, radius);
            buttonNormalTexture = SliceTexture(button, inner);
            buttonHoverTexture = SliceTexture(LightenColor(button, 0.08f, button.a), inner);
            buttonActiveTexture = SliceTexture(ShadeColor(button, 0.8f, button.a), inner);
            tabNormalTexture = SliceTexture(ShadeColor(button, 0.85f, button.a), inner);
            tabHoverTexture = SliceTexture(LightenColor(button, 0.05f, button.a), inner);
            chipActiveTexture = SliceTexture(list, inner);
            chipActiveHoverTexture = SliceTexture(LightenColor(list, 0.08f, list.a), inner);
            navHoverTexture = SliceTexture(WithAlpha(button, 0.6f * button.a), inner);

            ForgetStyles(windowStyle, bubbleStyle, flatButtonStyle, tabButtonStyle, chipStyle, chipActiveStyle,
                navTabStyle, navTabActiveStyle, headingStyle, menuTitleStyle, menuVersionStyle, toggleLabelStyle, toggleBoxStyle);

            windowStyle = ThemedStyle(GUI.skin.window, windowBgTexture, windowBgTexture, windowBgTexture, radius, Color.white);
            windowStyle.padding = new RectOffset(10, 10, 6, 10);
            windowStyle.overflow = new RectOffset(0, 0, 0, 0);
            // A focused window draws its on-state, so both states carry the background.
            windowStyle.onNormal.background = windowBgTexture;
            windowStyle.onFocused.background = windowBgTexture;

            bubbleStyle = ThemedStyle(GUI.skin.box, bubbleBgTexture, bubbleBgTexture, bubbleBgTexture, radius, Color.white);
            bubbleStyle.padding = new RectOffset(8, 8, 6, 6);
            bubbleStyle.margin = new RectOffset(0, 0, 2, 6);

            flatButtonStyle = ThemedStyle(GUI.skin.button, buttonNormalTexture, buttonHoverTexture, buttonActiveTexture, inner, Color.white);
            flatButtonStyle.padding = new RectOffset(8, 8, 3, 3);
            flatButtonStyle.alignment = TextAnchor.MiddleCenter;

            tabButtonStyle = ThemedStyle(GUI.skin.button, tabNormalTexture, tabHoverTexture, buttonActiveTexture, inner, Color.white);

            chipStyle = ThemedStyle(GUI.skin.button, buttonNormalTexture, buttonHoverTexture, buttonActiveTexture, inner, Color.white);
            chipStyle.wordWrap = false;
            chipStyle.padding = new RectOffset(8, 8, 3, 3);
            chipActiveStyle = ThemedStyle(GUI.skin.button, chipActiveTexture, chipActiveHoverTexture, chipActiveTexture, inner, listText);
            chipActiveStyle.wordWrap = false;
            chipActiveStyle.padding = new RectOffset(8, 8, 3, 3);

            // Inactive page tabs are bare until hovered; the active one sits on the tab colour and
            // DrawNavTab adds its accent underline.
            navTabStyle = ThemedStyle(GUI.skin.button, null, navHoverTexture, tabHoverTexture, inner, new Color(1f, 1f, 1f, 0.7f));
            navTabActiveStyle = ThemedStyle(GUI.skin.button, tabNormalTexture, tabHoverTexture, tabHoverTexture, inner, Color.white);
            navTabActiveStyle.fontStyle = FontStyle.Bold;

            headingStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 15,
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleLeft,
                wordWrap = false,
                margin = new RectOffset(4, 4, 6, 2)
            };
            headingStyle.normal.textColor = Color.white;

            menuTitleStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 16,
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleLeft,
                wordWrap = false
            };
            menuTitleStyle.normal.textColor = Color.white;

            menuVersionStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 11,
                alignment = TextAnchor.MiddleCenter,
                wordWrap = false
            };
            menuVersionStyle.normal.textColor = new Color(1f, 1f, 1f, 0.45f);

            toggleLabelStyle = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleLeft, wordWrap = false };
            toggleLabelStyle.normal.textColor = Color.white;
            // The skin's toggle keeps its checkbox images; only the text look is themed.
            toggleBoxStyle = new GUIStyle(GUI.skin.toggle) { alignment = TextAnchor.MiddleLeft, wordWrap = false };
            toggleBoxStyle.normal.textColor = Color.white;
            toggleBoxStyle.hover.textColor = Color.white;
            toggleBoxStyle.active.textColor = Color.white;
            toggleBoxStyle.onNormal.textColor = Color.white;
            toggleBoxStyle.onHover.textColor = Color.white;
            toggleBoxStyle.onActive.textColor = Color.white;
            // The rebuilt styles get their base sizes recorded now, as OnGUI does for the others,
            // so styles copied from them in this pass (the Language and Config pills) don't take
            // an already enlarged size as their base.
            ScaleMenuStyles();
        }

        /// <summary>
        /// A square texture twice the radius plus 2 px wide, so a border of radius pixels keeps
        /// the corners while the 2 px middle stretches.
        /// </summary>
        private static Texture2D SliceTexture(Color color, int radius) =>
            CreateRoundedTexture(radius * 2 + 2, radius * 2 + 2, color, radius);

        /// <summary>
        /// Copies source with the given backgrounds (normal, hover, active; the on-states match)
        /// and a border equal to the radius, and the same text colour on every state.
        /// </summary>
        private static GUIStyle ThemedStyle(GUIStyle source, Texture2D normal, Texture2D hover, Texture2D active, int radius, Color text)
        {
            GUIStyle style = new GUIStyle(source) { border = new RectOffset(radius, radius, radius, radius) };
            style.normal.background = normal;
            style.hover.background = hover;
            style.active.background = active;
            style.focused.background = normal;
            style.onNormal.background = normal;
            style.onHover.background = hover;
            style.onActive.background = active;
            style.onFocused.background = normal;
            style.normal.textColor = text;
            style.hover.textColor = text;
            style.active.textColor = text;
            style.focused.textColor = text;
            style.onNormal.textColor = text;
            style.onHover.textColor = text;
            style.onActive.textColor = text;
            style.onFocused.textColor = text;
            return style;
        }

        /// <summary>
        /// Dark text on light colours and white text on dark ones, judged by luminance.
        /// </summary>
        private static Color ContrastText(Color background) =>
            0.2126f * background.r + 0.7152f * background.g + 0.0722f * background.b > 0.55f
                ? new Color(0.03f, 0.07f, 0.09f, 1f)
                : Color.white;

        /// <summary>
        /// Removes replaced styles from the base-size tables ScaleStyle keeps, so repeated
        /// rebuilds don't pile up entries.
        /// </summary>
        private static void ForgetStyles(params GUIStyle[] styles)
        {
            foreach (GUIStyle style in styles)
            {
                if (style == null) continue;
                styleBaseSizes.Remove(style);
                styleBaseHeights.Remove(style);
                styleBaseClipping.Remove(style);
                styleBaseFontStyles.Remove(style);
            }
        }

        private static void DestroyStyleTextures()
        {
            Texture2D[] textures =
            {
                windowBgTexture, bubbleBgTexture, buttonNormalTexture, buttonHoverTexture, buttonActiveTexture,
                tabNormalTexture, tabHoverTexture, chipActiveTexture, chipActiveHoverTexture, navHoverTexture
            };
            foreach (Texture2D texture in textures)
            {
                if (texture != null) UnityEngine.Object.Destroy(texture);
            }
        }

        /// <summary>
        /// A checkbox row: draws the box and label as one toggle in toggleBoxStyle and returns the
        /// new state; the caller writes it back. The row is outlined when a settings search jumps
        /// to its label.
        /// </summary>
        private static bool DrawCustomToggle(bool value, string label)
        {
            GUIStyle style = toggleBoxStyle ?? GUI.skin.toggle;
            // toggleBoxStyle isn't in ScaleMenuStyles, so it follows the scaled label size.
            if (toggleBoxStyle != null && toggleLabelStyle != null) toggleBoxStyle.fontSize = toggleLabelStyle.fontSize;
            bool result = GUILayout.Toggle(value, label, style, GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(22f)));
            SearchMark(label);
            return result;
        }

        /// <summary>
        /// A section heading as one layout label, so GUILayoutUtility.GetLastRect right after the
        /// call gives the heading's rectangle.
        /// </summary>
        private static void DrawHeading(string text)
        {
            GUILayout.Label(text, headingStyle ?? GUI.skin.label, GUILayout.MinHeight(Sz(24f)));
            SearchMark(text);
        }

        /// <summary>
        /// Draws text twice at rect: a dark shadow 1 px down and right, then the text in color.
        /// The style's own normal text colour is put back afterwards.
        /// </summary>
        private static void DrawMenuShadowText(Rect rect, string text, GUIStyle style, Color color)
        {
            Color previous = style.normal.textColor;
            style.normal.textColor = new Color(0f, 0f, 0f, 0.6f * color.a);
            GUI.Label(new Rect(rect.x + 1f, rect.y + 1f, rect.width, rect.height), text, style);
            style.normal.textColor = color;
            GUI.Label(rect, text, style);
            style.normal.textColor = previous;
        }

        /// <summary>
        /// The "UI size" row: a choice of Main UI, Banner, Overlay or Launcher button and a slider
        /// (80% to 160%) for the picked size. A change is written to the entry in 5% steps and the
        /// styles are rebuilt.
        /// </summary>
        private void DrawUISize()
        {
            // As with the other dropdowns, a pick is applied on Layout only.
            if (Event.current.type == EventType.Layout && uiSizeList.Picked >= 0)
            {
                if (uiSizeList.Picked < UISizeNames.Length) uiSizeChoice = uiSizeList.Picked;
                uiSizeList.Picked = -1;
            }

            uiSizeChoice = Mathf.Clamp(uiSizeChoice, 0, UISizeNames.Length - 1);
            string[] shownNames = UISizeShownNames();
            GUILayout.Label(Tr("UI size"), MenuLabel);
            SearchMark("UI size");
            DrawChoice(uiSizeList, shownNames, uiSizeChoice, true);

            ConfigEntry<float> entry = UISizeEntry(uiSizeChoice);
            if (entry == null) return;
            float defaultValue = entry.DefaultValue is float d ? d : 1f;
            float current = Mathf.Clamp(entry.Value, 0.8f, 1.6f);
            float next = Mathf.Round(DrawSliderRow(shownNames[uiSizeChoice], current, 0.8f, 1.6f, defaultValue) * 20f) / 20f;
            if (Mathf.Abs(next - entry.Value) > 0.004f)
            {
                entry.Value = next;
                RebuildUIStyles();
            }
        }
    }
}
