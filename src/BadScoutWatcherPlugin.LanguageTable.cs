/*
 * Builds a lookup table from English interface text to one target language, picked by a short
 * code. The method is static and reads no fields, so it shares no state with the rest of the
 * plugin and can be called at any time, in any order. A single switch runs exactly one case. Each
 * of the ten cases writes the same 249 English keys in the same order, each with its own
 * translated value. Every call returns a newly built dictionary that the caller owns outright.
 */
using System.Collections.Generic;
using BepInEx;
using Photon.Realtime;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        // Translation tables. Each table maps the English text to its own language;
        // an unknown code gives an empty table.
        private static Dictionary<string, string> LoadLanguageTable(string code)
        {
            // The dictionary uses the default string comparer, which is ordinal and
            // case-sensitive. A lookup therefore has to match a key character for character,
            // including runs of spaces, punctuation and symbols such as the middle dot, the bullet
            // and the single-character ellipsis. Because each call builds a new instance, a change
            // one caller makes to its table never reaches another caller. The cost is re-adding
            // all 249 entries on every call, so code that looks text up often would keep the
            // returned table rather than call again.
            Dictionary<string, string> table = new Dictionary<string, string>();
            // The switch compares the code with exact, case-sensitive string equality against ten
            // fixed two-letter strings. Only "es", "pt", "fr", "de", "ru", "tr", "ar", "zh", "ja"
            // and "ko" select a case. Values such as "en", "ES", "pt-BR", "zh-CN" or " es" with a
            // stray space match nothing. There is no default section, so they leave the switch and
            // return the table still empty. A null code is legal in a C# string switch and takes
            // the same path, giving an empty table rather than an exception.
            switch (code)
            {
                // Spanish. To add a language, add another case label with its own block of
                // assignments and its own closing break. The label must be exactly the string the
                // caller passes: this method does no lowercasing, trimming or cutting of region
                // suffixes. Worked example: "es" with key "Apply" gives "Aplicar". "es-MX" gives a
                // table whose Count is 0, so every lookup in it misses.
                case "es":
                    // Entries are set through the indexer, not Add. If a key were written twice
                    // within one case, the later value would silently replace the earlier one
                    // instead of throwing ArgumentException. The method cannot fail on a repeated
                    // line, but a repeat also goes unnoticed, so check that a key is not already
                    // present before adding it to a case. Here the value equals the key. It is
                    // stored anyway, so a lookup of "Mods" in the Spanish table finds an entry
                    // like any other.
                    table["Mods"] = "Mods";
                    // Keys that hold a numbered placeholder such as {0} keep that same number in
                    // the value. If both strings are filled with the same arguments, each argument
                    // lands wherever the placeholder sits in that language. A value may move a
                    // placeholder but must not drop it or use a number the key lacks. It also must
                    // not add a lone { or }, because composite formatting with string.Format
                    // rejects unmatched braces with a FormatException.
                    table["{0} installed (exact list from BepInEx)"] = "{0} instalados (lista exacta de BepInEx)";
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "{0} mod(s), compartidos por su BadScoutWatcher";
                    // Two placeholders, kept in their English order. Filled with 3 and 2, the
                    // value reads "3 identificados, 2 señal(es) sin identificar". No entry in this
                    // table chooses singular or plural by count; one fixed string serves every
                    // number. The "(es)" suffix is how this value covers both forms.
                    table["{0} identified, {1} unidentified signal(s)"] = "{0} identificados, {1} señal(es) sin identificar";
                    table["The plugin list has not been read yet."] = "La lista de plugins aún no se ha leído.";
                    table["No mod signals seen from this player yet."] = "Aún no se han visto señales de mods de este jugador.";
                    // This key begins with a plus sign followed by a space. It is a different key
                    // from "+{0} more" further down, which has no space. Each has its own value,
                    // and looking one up with the other's spelling finds nothing. Filled with 5,
                    // this value reads "+ 5 más (su lista era demasiado larga para compartirla
                    // completa)".
                    table["+ {0} more (their list was too long to share in full)"] = "+ {0} más (su lista era demasiado larga para compartirla completa)";
                    table["Not in their shared list (but seen sending data)"] = "No está en su lista compartida (pero se vio enviando datos)";
                    table["Unidentified signals"] = "Señales sin identificar";
                    // A whole English sentence serves as the key, exactly like a short label.
                    // Changing any character of the English text, even a comma or a doubled space,
                    // makes a different key. All ten cases then have to be updated to the new
                    // wording, or none of the tables will contain it.
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Una lista compartida es lo que informa el mod del propio jugador. Puede editarse, así que tómala como una declaración.";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Solo se ven los mods que envían datos de red. Pide al jugador que use BadScoutWatcher para obtener una lista exacta.";
                    table["Unknown Scout"] = "Explorador desconocido";
                    table["No other players"] = "No hay otros jugadores";
                    // "HOST" here and "[HOST]" further down are separate keys. This table never
                    // builds the bracketed form from the bare word, so every language needs both.
                    // In Spanish the bare word keeps its English spelling, while the bracketed
                    // form gets a translated word.
                    table["HOST"] = "HOST";
                    table["TRUSTED"] = "DE CONFIANZA";
                    // This key has no space after the plus sign. Filled with 4, the value reads
                    // "+4 más". Keeping the plus sign is a per-language choice; some later tables
                    // drop it and keep only the placeholder.
                    table["+{0} more"] = "+{0} más";
                    table["Coloring / saturation: {0}"] = "Coloración / saturación: {0}";
                    table["Black / white: {0}"] = "Negro / blanco: {0}";
                    // A short label that ends in a colon. In English the colon touches the word,
                    // but values may space it differently; the French table puts a space before
                    // it. Only keys are compared, so a value's spacing and punctuation never
                    // affect matching.
                    table["Hex:"] = "Hex:";
                    table["Apply"] = "Aplicar";
                    // The sample hex code is copied unchanged from the key into the value, in this
                    // case and in the others. Only the surrounding words change.
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "Introduce un código hex RGB de 6 dígitos, como #B51A68.";
                    // The placeholder stays in the middle of the sentence. Filled with "Banner",
                    // the value reads "Restablecer Banner al valor predeterminado". Some other
                    // languages move it to the front or the end.
                    table["Reset {0} to default"] = "Restablecer {0} al valor predeterminado";
                    table["General"] = "General";
                    table["Open on Startup"] = "Abrir al iniciar";
                    table["Show Warning Banner"] = "Mostrar banner de advertencia";
                    table["Show Player Overlay"] = "Mostrar superposición de jugadores";
                    table["Colored Player Names"] = "Nombres de jugadores en color";
                    // This key differs from "Reset overlay position" further down only by its
                    // trailing note in parentheses. They are two independent entries with
                    // independent values, and neither is derived from the other.
                    table["Reset overlay position (drag it while this menu is open)"] = "Restablecer posición de la superposición (arrástrala con este menú abierto)";
                    table["Keybinds"] = "Atajos de teclado";
                    // Three key-press prompts exist as separate keys: "Press any key...", "Press a
                    // key... (Esc cancels, Backspace clears)" and "Press a key...". They differ by
                    // one word or by the trailing hint, so each needs its own entry, and a lookup
                    // of one never returns another's value. All three end in three ASCII periods,
                    // not the single ellipsis character that opens "…and {0} older event(s)".
                    table["Press any key..."] = "Pulsa una tecla...";
                    table["Protection Rules"] = "Reglas de protección";
                    table["Privacy and Rules"] = "Privacidad y reglas";
                    table["Privacy"] = "Privacidad";
                    // "Effect:" and "Effect speed: {0}x" are unrelated keys even though one starts
                    // with the other's word. No prefix or partial matching happens here. A
                    // dictionary lookup succeeds only on the complete string.
                    table["Effect:"] = "Efecto:";
                    table["Color cycle"] = "Ciclo de color";
                    table["Rainbow wave"] = "Onda arcoíris";
                    // In the key, the placeholder is followed by a literal "x". Composite
                    // formatting treats that letter as plain text, so filled with 1.5 the value
                    // reads "Velocidad del efecto: 1.5x". How the number itself is written depends
                    // on the argument and the culture, not on this table.
                    table["Effect speed: {0}x"] = "Velocidad del efecto: {0}x";
                    // Several labels come in a long and a short form, such as "Menu top line" and
                    // "top line", or "Launcher button" and "button". Both forms are plain entries;
                    // nothing here derives the short one from the long one. The lowercase
                    // fragments are also distinct from any capitalised word with the same letters,
                    // because the comparer is case-sensitive.
                    table["Menu top line"] = "Línea superior del menú";
                    table["top line"] = "línea superior";
                    table["Launcher"] = "Lanzador";
                    table["Launcher button"] = "Botón del lanzador";
                    table["button"] = "botón";
                    table["Config"] = "Config";
                    table["Config settings"] = "Ajustes de configuración";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "Cada cambio se guarda en el archivo de configuración al instante. Los colores se editan en el selector de color.";
                    // The key names the Esc and Backspace keys, and the Spanish value names them
                    // too, as "Esc" and "Retroceso". Key names inside a value are free text like
                    // any other words; only the English key must match character for character.
                    table["Press a key... (Esc cancels, Backspace clears)"] = "Pulsa una tecla... (Esc cancela, Retroceso borra)";
                    table["No config entries found."] = "No se encontraron entradas de configuración.";
                    table["List"] = "Lista";
                    table["Slide"] = "Deslizar";
                    table["Text size"] = "Tamaño del texto";
                    table["No installed mod matches that name."] = "Ningún mod instalado coincide con ese nombre.";
                    // The value wraps the button name in « » guillemets. A value may contain any
                    // character because only keys are compared. The key has no quotation marks, so
                    // it stays the plain English sentence.
                    table["No known mod matches. Add uses the text you typed."] = "No hay ningún mod conocido que coincida. «Añadir» usa el texto escrito.";
                    // Filled with 7, the value reads "7 resultados más". The placeholder stays
                    // first here; other languages move it.
                    table["{0} more results"] = "{0} resultados más";
                    table["Recent players ({0})"] = "Jugadores recientes ({0})";
                    table["No players from earlier lobbies yet (this game session)."] = "Aún no hay jugadores de lobbies anteriores (en esta sesión del juego).";
                    table["Kick blacklisted players"] = "Expulsar jugadores en la lista negra";
                    table["Kick players with blacklisted mods"] = "Expulsar jugadores con mods en la lista negra";
                    table["Player name or Steam ID:"] = "Nombre del jugador o ID de Steam:";
                    // The longest key in the table. The whole English paragraph, with its colon,
                    // commas and final period, is the lookup string, so a caller must pass exactly
                    // this text to get the Spanish paragraph back.
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "Elige un jugador del lobby por su nombre, o pega un ID de Steam para bloquear a alguien que no está aquí. Un nombre solo funciona mientras el jugador está en el lobby: el bloqueo se guarda con el ID de su cuenta, así que nunca se expulsa a otra persona con el mismo nombre.";
                    table["UI size"] = "Tamaño de la interfaz";
                    // "Page background" and "Menu Page background" are separate entries. The
                    // second is not assembled from "Menu" plus "Page background" inside this
                    // method, even though its value reads as the two Spanish parts joined.
                    table["Page background"] = "Fondo de página";
                    // Each of the "Menu ..." keys has a value made of two translated pieces placed
                    // side by side in English order, such as "Menú Fondo de página". Each is still
                    // one fixed string. The table never splits these keys or looks their parts up
                    // separately.
                    table["Menu Page background"] = "Menú Fondo de página";
                    table["Buttons"] = "Botones";
                    table["Menu Lists"] = "Menú Listas";
                    table["Menu Buttons"] = "Menú Botones";
                    table["Main UI"] = "Interfaz principal";
                    table["Triangle"] = "Triángulo";
                    table["Square"] = "Cuadrado";
                    table["Swatches"] = "Muestras";
                    table["Picker"] = "Selector";
                    table["Lists"] = "Listas";
                    // A lowercase fragment. The dictionary's case-sensitive comparer keeps "color"
                    // apart from any capitalised key, so a lookup of "Color" would not find this
                    // entry.
                    table["color"] = "color";
                    table["Simple"] = "Simple";
                    table["Detailed"] = "Detallado";
                    table["Reset selected"] = "Restablecer selección";
                    table["Reset all"] = "Restablecer todo";
                    // "Click again" and "Click again to reset {0} setting(s)" are independent
                    // entries. Filled with 3, the longer one reads "Pulsa otra vez para
                    // restablecer 3 ajuste(s)".
                    table["Click again"] = "Pulsa otra vez";
                    table["Search..."] = "Buscar...";
                    table["No results"] = "Sin resultados";
                    table["Reset category"] = "Restablecer categoría";
                    table["Click again to reset {0} setting(s)"] = "Pulsa otra vez para restablecer {0} ajuste(s)";
                    table["Steam ID scrambler"] = "Codificador de Steam ID";
                    // Terms such as "DLL" and the folder path in the next long entry stay in Latin
                    // script in every language. Only the surrounding words change; these technical
                    // terms and names pass through unchanged.
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "Mods que siguen recibiendo el id real (nombres de DLL, separados por comas):";
                    table["Save"] = "Guardar";
                    // The product name "BadScoutWatcher" and the path "BepInEx/plugins" appear
                    // untranslated inside the value, as in all the other languages. A name inside
                    // a value is plain text with no special handling.
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "Los mods de BepInEx/plugins que leen el Steam id de un jugador reciben un número falso. El juego y BadScoutWatcher siempre reciben el id real. No es un candado: un mod aún puede preguntar a Steam directamente.";
                    table["Custom name"] = "Nombre personalizado";
                    table["Name shown to other players:"] = "Nombre mostrado a otros jugadores:";
                    table["Random"] = "Aleatorio";
                    // The number 32 in this sentence is fixed text, not a placeholder. If the
                    // English wording ever states a different limit, every language's value needs
                    // its own hand edit, because nothing here fills that number in.
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "Otros jugadores y todos los mods ven este nombre en lugar de tu nombre de Steam, también al instante en una sala en la que ya estás. Las etiquetas de formato se eliminan y el nombre se corta a 32 caracteres. Déjalo vacío para conservar tu nombre.";
                    table["Streamer mode"] = "Modo streamer";
                    // The key holds literal double quotes, escaped as \" in C#, so the runtime key
                    // contains the quote characters themselves. A caller's string must hold the
                    // same quote characters to match. The value escapes its own quotes the same
                    // way.
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "Vigilancia de sala, el aviso de advertencia, la lista de jugadores y la página de mods muestran \"Jugador 3\" o \"Tú\" en lugar de nombres, y el visor de registros se oculta. Las pantallas del propio juego no cambian.";
                    table["Lobby logs"] = "Registros de sala";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "Aún no hay registros de sala. Se crea un registro cuando entras en una sala.";
                    // A short label ending in a colon. The Spanish value keeps the colon directly
                    // after the word, as the key does.
                    table["Lobby:"] = "Sala:";
                    table["Lobby log"] = "Registro de sala";
                    table["Unity log"] = "Registro de Unity";
                    table["BepInEx log"] = "Registro de BepInEx";
                    table["Open folder"] = "Abrir carpeta";
                    // "Export copy" and the long sentence that starts with the same two words are
                    // separate keys. Matching is on the whole string, so a sentence that begins
                    // with a label never collides with the label's entry.
                    table["Export copy"] = "Exportar copia";
                    table["Open shared folder"] = "Abrir carpeta compartida";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "Exportar copia crea una copia limpia de la sala elegida arriba en BSWLobbyLogs/Shared: se eliminan tu nombre de usuario de Windows, las direcciones IP y los ids de cuenta, pero no los nombres de los jugadores.";
                    // Filled with 50, the value reads "Mostrando las últimas 50 línea(s)". The
                    // "(s)" suffix covers both singular and plural, as in the key, since nothing
                    // here selects a form by count.
                    table["Showing the last {0} line(s)"] = "Mostrando las últimas {0} línea(s)";
                    table["Hidden while streamer mode is on."] = "Oculto mientras el modo streamer está activado.";
                    table["This log is empty."] = "Este registro está vacío.";
                    // The parentheses belong to both key and value. A caller that drops them or
                    // the final period gets no match and finds no entry in this table.
                    table["This log was not written (it can be switched off in the config)."] = "Este registro no se escribió (se puede desactivar en la configuración).";
                    table["Log privacy"] = "Privacidad de registros";
                    table["Remove my Windows user name and IP addresses from logs"] = "Quitar mi nombre de usuario de Windows y las direcciones IP de los registros";
                    table["Keep lobby logs for:"] = "Conservar los registros de sala durante:";
                    table["Forever"] = "Siempre";
                    // Each retention choice has its own key, from "1 day" to "30 days". The number
                    // is part of the fixed text rather than a placeholder, so a new duration would
                    // need a new key in all ten cases.
                    table["1 day"] = "1 día";
                    table["3 days"] = "3 días";
                    table["7 days"] = "7 días";
                    table["30 days"] = "30 días";
                    // The folder name "LobbyLog" appears unchanged inside the translated sentence.
                    // The same holds for "BSWLobbyLogs/Shared" in the export sentence above: names
                    // and paths are copied as they are.
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "Al elegir un número se borran enseguida los registros de sala más antiguos, y de nuevo cada vez que se inicia el juego o una sala. Solo se tocan las carpetas LobbyLog y los archivos de registro de este mod.";
                    // Filled with a path string, the value reads "Guardado: " followed by that
                    // path. Whatever the caller passes is inserted unchanged; the table does
                    // nothing to it.
                    table["Saved: {0}"] = "Guardado: {0}";
                    table["Could not export: {0}"] = "No se pudo exportar: {0}";
                    table["RPC Shield"] = "Escudo RPC";
                    table["Anti-Fling Guard"] = "Protección anti-lanzamiento";
                    table["Opacity"] = "Opacidad";
                    table["Banner background"] = "Fondo del banner";
                    table["Banner text"] = "Texto del banner";
                    table["Overlay background"] = "Fondo de la superposición";
                    table["Overlay text"] = "Texto de la superposición";
                    table["Menu background"] = "Fondo del menú";
                    table["Customize"] = "Personalizar";
                    table["Corner Roundness"] = "Redondez de esquinas";
                    table["Color Picker: choose what to color"] = "Selector de color: elige qué colorear";
                    table["Editing: {0}"] = "Editando: {0}";
                    // This is the shortest of the three key-press prompts. It is kept separate
                    // from "Press any key..." above, even though both Spanish values are
                    // identical.
                    table["Press a key..."] = "Pulsa una tecla...";
                    table["None"] = "Ninguna";
                    table["Clear"] = "Borrar";
                    // "Reset" alone is a separate key from "Reset all", "Reset selected", "Reset
                    // category" and the other longer labels. Each has its own value, and the table
                    // does not translate the word "Reset" once and reuse it.
                    table["Reset"] = "Restablecer";
                    table["Extra Detectors"] = "Detectores extra";
                    table["Enable Extra Detectors"] = "Activar detectores extra";
                    table["Enable all"] = "Activar todos";
                    table["Disable all"] = "Desactivar todos";
                    table["Test banner"] = "Probar banner";
                    table["Reset launcher position"] = "Restablecer posición del lanzador";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "Arrastra el cuadro del lanzador para moverlo; se muestra con este menú cerrado.";
                    table["Show Launcher Button"] = "Mostrar botón lanzador";
                    table["Original checks"] = "Comprobaciones originales";
                    table["Auto-Kick (Host)"] = "Expulsión automática (anfitrión)";
                    table["Anti-Item Flooding (Host)"] = "Anti-inundación de objetos (anfitrión)";
                    table["Refresh"] = "Actualizar";
                    // The key begins with a bullet character and a space. A caller has to pass
                    // that same bullet code point to match, and the Spanish value keeps the bullet
                    // at the front.
                    table["● LIVE"] = "● EN VIVO";
                    table["● OFFLINE"] = "● SIN CONEXIÓN";
                    // The key separates its three groups with exactly three spaces, and the value
                    // keeps that spacing. Filled with 4, 2 and 17, the value reads "Jugadores 4
                    // Alertas 2   Eventos 17". A key written with single spaces would find
                    // nothing.
                    table["Players {0}   Flags {1}   Events {2}"] = "Jugadores {0}   Alertas {1}   Eventos {2}";
                    // Filled with 2 and 5, the value reads "Sincronización remota: 2/5". The slash
                    // between the placeholders is literal text kept in the value.
                    table["Remote sync: {0}/{1}"] = "Sincronización remota: {0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "No hay jugadores remotos conectados; las comprobaciones locales de movimiento y aterrizaje están activas.";
                    table["No players are being tracked yet."] = "Aún no se rastrea a ningún jugador.";
                    table["Not connected to Photon. Join a lobby to track players."] = "No conectado a Photon. Únete a una sala para rastrear jugadores.";
                    table["If other players are present, wait for their character sync packets."] = "Si hay otros jugadores, espera sus paquetes de sincronización de personaje.";
                    // The bracketed badges "[HOST]", "[LOCAL]" and "[TRUSTED]" each carry their
                    // brackets inside both key and value. The bare "HOST" and "TRUSTED" entries
                    // above are different keys with their own values.
                    table["[HOST]"] = "[ANFITRIÓN]";
                    table["[LOCAL]"] = "[LOCAL]";
                    table["[TRUSTED]"] = "[DE CONFIANZA]";
                    // "Cheating", the three risk labels and "Clean" are independent entries. This
                    // table contains no ordering or ranking between them; it only maps each
                    // English word to its Spanish text.
                    table["Cheating"] = "Haciendo trampa";
                    table["High risk"] = "Riesgo alto";
                    table["Medium risk"] = "Riesgo medio";
                    table["Low risk"] = "Riesgo bajo";
                    table["Clean"] = "Limpio";
                    // Paired action labels such as "Untrust" and "Trust", or "Unmute" and "Mute",
                    // are separate keys. Which one is displayed depends on whoever looks the text
                    // up, not on this table.
                    table["Untrust"] = "Quitar confianza";
                    table["Trust"] = "Confiar";
                    table["Unmute"] = "Reactivar";
                    table["Mute"] = "Silenciar";
                    table["Kick"] = "Expulsar";
                    table["Ban"] = "Vetar";
                    // The key uses two spaces around the plus sign and around the middle dot, and
                    // the value copies that spacing. Filled with "Speed", 10 and "12s", it reads
                    // "Último: Speed  +10  ·  12s". A caller's key must contain the same
                    // middle-dot character.
                    table["Latest: {0}  +{1}  ·  {2}"] = "Último: {0}  +{1}  ·  {2}";
                    table["History ({0})"] = "Historial ({0})";
                    // The middle dot inside this key is a single character, written the same way
                    // in both key and value. A key typed with a period or a hyphen in its place is
                    // a different string.
                    table["Trusted · suspicion scoring is suppressed."] = "De confianza · la puntuación de sospecha está desactivada.";
                    table["Local player · movement and landing checks are monitored."] = "Jugador local · se vigilan las comprobaciones de movimiento y aterrizaje.";
                    table["Waiting for remote movement data."] = "Esperando datos de movimiento remoto.";
                    table["No recent movement sync received."] = "No se recibió sincronización de movimiento reciente.";
                    table["Movement sync active · no detections recorded."] = "Sincronización de movimiento activa · sin detecciones registradas.";
                    // The key starts with the single ellipsis character, not three periods. Filled
                    // with 6, the value reads "…y 6 evento(s) más antiguo(s)".
                    table["…and {0} older event(s)"] = "…y {0} evento(s) más antiguo(s)";
                    // Filled with "2.0" and "F8", the value reads "v2.0  ·  F8 para ocultar". The
                    // literal "v" and the double spaces around the middle dot belong to both key
                    // and value.
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} para ocultar";
                    table["Lobby Watch"] = "Vigilancia de sala";
                    table["Color & Settings"] = "Color y ajustes";
                    table["Blacklist"] = "Lista negra";
                    table["Unblacklist"] = "Quitar de la lista";
                    // This key differs from "Kick blacklisted players" and "Kick players with
                    // blacklisted mods" above. Each of the three is its own entry with its own
                    // value.
                    table["Kick blacklisted players and mods (Host)"] = "Expulsar jugadores y mods de la lista negra (anfitrión)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "Solo el anfitrión puede impedir la entrada de jugadores; como cliente solo recibes un aviso.";
                    table["Player blacklist ({0})"] = "Jugadores en lista negra ({0})";
                    table["Mod blacklist ({0})"] = "Mods en lista negra ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Aún no hay jugadores en la lista negra. Usa el botón Lista negra de un jugador en Vigilancia de sala.";
                    table["Remove"] = "Quitar";
                    table["No blacklisted mods yet."] = "Aún no hay mods en la lista negra.";
                    table["Mod name:"] = "Nombre del mod:";
                    table["Add"] = "Añadir";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Un jugador con un mod de la lista negra es expulsado mientras lo tenga. Cuando lo quite, podrá volver a entrar. Un nombre coincide con cualquier mod que lo contenga.";
                    // The short form of the overlay reset label. It is matched separately from the
                    // longer key that carries the note in parentheses.
                    table["Reset overlay position"] = "Restablecer superposición";
                    table["Drag the overlay while this menu is open to move it."] = "Arrastra la superposición con este menú abierto para moverla.";
                    // The "%" after the placeholder is literal text in composite formatting, not a
                    // format specifier. Filled with 120, the value reads "Tamaño del texto: 120%".
                    table["Text size: {0}%"] = "Tamaño del texto: {0}%";
                    table["Language"] = "Idioma";
                    // An ordinary entry in every case, not a special one. The table gives no
                    // sentence different handling from the labels around it.
                    table["Translations are machine-written; flag text and logs stay English."] = "Las traducciones son automáticas; los avisos y registros siguen en inglés.";
                    table["Menu"] = "Menú";
                    table["Banner"] = "Banner";
                    table["Overlay"] = "Superposición";
                    // Compound color-target labels such as "Banner title" are listed next to their
                    // lowercase fragments ("title", "accent bar") further down. Each is a full
                    // entry in its own right.
                    table["Banner title"] = "Título del banner";
                    table["Banner detail"] = "Detalle del banner";
                    table["Banner accent bar"] = "Barra de acento del banner";
                    table["Overlay names"] = "Nombres de la superposición";
                    table["Overlay accent line"] = "Línea de acento de la superposición";
                    table["background"] = "fondo";
                    table["title"] = "título";
                    table["detail"] = "detalle";
                    table["accent bar"] = "barra de acento";
                    table["names"] = "nombres";
                    table["accent line"] = "línea de acento";
                    // The four strength labels "Proof", "Strong", "Medium" and "Weak" are single
                    // words, each mapped separately. The table does not store them in any order of
                    // strength.
                    table["Proof"] = "Prueba";
                    table["Strong"] = "Fuerte";
                    table["Medium"] = "Medio";
                    table["Weak"] = "Débil";
                    // "Item Flood" here and "Item flood" near the end differ only in the case of
                    // one letter. The comparer is case-sensitive, so they are two keys and both
                    // must be present, even though their Spanish values are identical.
                    table["Item Flood"] = "Inundación de objetos";
                    table["Airborne"] = "En el aire";
                    table["Velocity"] = "Velocidad";
                    // "Teleport (original)" and "Teleport" further down are distinct keys. The
                    // text in parentheses is part of the first key, so a lookup of the bare word
                    // never returns the longer label's value.
                    table["Teleport (original)"] = "Teletransporte (original)";
                    table["Landing / Fall"] = "Aterrizaje / caída";
                    table["Puppeteer"] = "Titiritero";
                    table["Force spam"] = "Spam forzado";
                    table["Foreign revive"] = "Reanimación ajena";
                    table["Self-warp"] = "Autoteletransporte";
                    table["Item from nothing"] = "Objeto de la nada";
                    table["Flight"] = "Vuelo";
                    // Some terms keep their English spelling in certain languages, as "Noclip"
                    // does here. The entry is still written out, so a lookup in this table hits it
                    // rather than missing.
                    table["Noclip"] = "Noclip";
                    table["Endless stamina"] = "Resistencia infinita";
                    table["Teleport"] = "Teletransporte";
                    table["No hunger"] = "Sin hambre";
                    table["Speed"] = "Velocidad";
                    table["Impossible landing"] = "Aterrizaje imposible";
                    table["Replayed clip"] = "Clip reproducido";
                    // The value repeats the English key. Storing it still puts the key into the
                    // Spanish table, so a lookup succeeds just as it does for a translated entry.
                    table["Earrape"] = "Earrape";
                    table["Not speech"] = "No es voz";
                    table["Nonstop audio"] = "Audio continuo";
                    table["Kick without being host"] = "Expulsar sin ser anfitrión";
                    table["Timer change without being host"] = "Cambio de temporizador sin ser anfitrión";
                    table["Immune to cold/heat"] = "Inmune al frío/calor";
                    table["Super jump"] = "Supersalto";
                    table["Spawn request to host"] = "Petición de aparición al anfitrión";
                    table["Impossible item"] = "Objeto imposible";
                    table["Out-of-biome item"] = "Objeto fuera de bioma";
                    table["Unnatural item"] = "Objeto antinatural";
                    // Lowercase-f variant of "Item Flood" above; see the case-sensitivity note
                    // there. Both map to the same Spanish text.
                    table["Item flood"] = "Inundación de objetos";
                    table["Forced mute"] = "Silencio forzado";
                    table["Forced run end"] = "Fin de partida forzado";
                    table["Fling"] = "Lanzamiento";
                    table["Ignored a kick"] = "Ignoró una expulsión";
                    table["Impossible push"] = "Empujón imposible";
                    table["Walking on air"] = "Caminar en el aire";
                    // The last Spanish entry. Every case ends its block with this same key, which
                    // makes it easy to compare the ten blocks one against another.
                    table["Defying gravity"] = "Desafiar la gravedad";
                    // C# forbids falling from one case section into the next, so every section
                    // ends in break. Without it the file would not compile; with it, control jumps
                    // straight to the return below.
                    break;
                // Portuguese. Codes such as "pt-BR" or "pt-PT" are not matched; only the bare "pt"
                // reaches this block, because the switch compares the whole string.
                case "pt":
                    table["Mods"] = "Mods";
                    table["{0} installed (exact list from BepInEx)"] = "{0} instalados (lista exata do BepInEx)";
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "{0} mod(s), compartilhados pelo BadScoutWatcher deles";
                    // Filled with 4 and 1, the value reads "4 identificados, 1 sinal(is) não
                    // identificado(s)". The parenthesised endings cover both numbers with one
                    // string, as in the key.
                    table["{0} identified, {1} unidentified signal(s)"] = "{0} identificados, {1} sinal(is) não identificado(s)";
                    table["The plugin list has not been read yet."] = "A lista de plugins ainda não foi lida.";
                    table["No mod signals seen from this player yet."] = "Ainda não foram vistos sinais de mods deste jogador.";
                    // Keeps the "+ " prefix with its space. Filled with 8, the value reads "+ 8 a
                    // mais (a lista era longa demais para ser compartilhada por completo)".
                    table["+ {0} more (their list was too long to share in full)"] = "+ {0} a mais (a lista era longa demais para ser compartilhada por completo)";
                    table["Not in their shared list (but seen sending data)"] = "Não está na lista compartilhada (mas foi visto enviando dados)";
                    table["Unidentified signals"] = "Sinais não identificados";
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Uma lista compartilhada é o que o mod do próprio jogador informa. Ela pode ser editada, então trate-a como uma declaração.";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Só é possível ver mods que enviam dados de rede. Peça ao jogador para usar o BadScoutWatcher para uma lista exata.";
                    table["Unknown Scout"] = "Escoteiro desconhecido";
                    table["No other players"] = "Nenhum outro jogador";
                    // The bare host badge keeps its English spelling in this language, while the
                    // bracketed form further down gets a translated word. Both are separate
                    // entries.
                    table["HOST"] = "HOST";
                    table["TRUSTED"] = "CONFIÁVEL";
                    table["+{0} more"] = "+{0} mais";
                    table["Coloring / saturation: {0}"] = "Coloração / saturação: {0}";
                    table["Black / white: {0}"] = "Preto / branco: {0}";
                    table["Hex:"] = "Hex:";
                    table["Apply"] = "Aplicar";
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "Digite um código hex RGB de 6 dígitos, como #B51A68.";
                    // Filled with "Banner", the value reads "Restaurar Banner ao padrão". The
                    // placeholder keeps its place between the surrounding words.
                    table["Reset {0} to default"] = "Restaurar {0} ao padrão";
                    table["General"] = "Geral";
                    table["Open on Startup"] = "Abrir ao iniciar";
                    table["Show Warning Banner"] = "Mostrar banner de aviso";
                    table["Show Player Overlay"] = "Mostrar sobreposição de jogadores";
                    table["Colored Player Names"] = "Nomes de jogadores coloridos";
                    table["Reset overlay position (drag it while this menu is open)"] = "Redefinir posição da sobreposição (arraste-a com este menu aberto)";
                    table["Keybinds"] = "Atalhos de teclado";
                    table["Press any key..."] = "Pressione uma tecla...";
                    table["Protection Rules"] = "Regras de proteção";
                    table["Privacy and Rules"] = "Privacidade e regras";
                    table["Privacy"] = "Privacidade";
                    table["Effect:"] = "Efeito:";
                    table["Color cycle"] = "Ciclo de cores";
                    table["Rainbow wave"] = "Onda arco-íris";
                    table["Effect speed: {0}x"] = "Velocidade do efeito: {0}x";
                    table["Menu top line"] = "Linha superior do menu";
                    table["top line"] = "linha superior";
                    table["Launcher"] = "Lançador";
                    table["Launcher button"] = "Botão do lançador";
                    table["button"] = "botão";
                    table["Config"] = "Config";
                    table["Config settings"] = "Configurações";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "Cada alteração é salva no arquivo de configuração na hora. As cores são editadas no seletor de cores.";
                    table["Press a key... (Esc cancels, Backspace clears)"] = "Pressione uma tecla... (Esc cancela, Backspace limpa)";
                    table["No config entries found."] = "Nenhuma entrada de configuração encontrada.";
                    table["List"] = "Lista";
                    table["Slide"] = "Deslizar";
                    table["Text size"] = "Tamanho do texto";
                    table["No installed mod matches that name."] = "Nenhum mod instalado corresponde a esse nome.";
                    table["No known mod matches. Add uses the text you typed."] = "Nenhum mod conhecido corresponde. «Adicionar» usa o texto digitado.";
                    // The placeholder moves from the front of the key to the middle of the value.
                    // Filled with 5, the value reads "mais 5 resultados". Moving a placeholder is
                    // allowed as long as its number matches the key.
                    table["{0} more results"] = "mais {0} resultados";
                    table["Recent players ({0})"] = "Jogadores recentes ({0})";
                    table["No players from earlier lobbies yet (this game session)."] = "Ainda não há jogadores de lobbies anteriores (nesta sessão do jogo).";
                    table["Kick blacklisted players"] = "Expulsar jogadores da lista negra";
                    table["Kick players with blacklisted mods"] = "Expulsar jogadores com mods da lista negra";
                    table["Player name or Steam ID:"] = "Nome do jogador ou ID da Steam:";
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "Escolha um jogador do lobby pelo nome ou cole um ID da Steam para bloquear alguém que não está aqui. Um nome só funciona enquanto o jogador está no lobby: o bloqueio é salvo pelo ID da conta, então outra pessoa com o mesmo nome nunca é removida.";
                    table["UI size"] = "Tamanho da interface";
                    table["Page background"] = "Fundo da página";
                    table["Menu Page background"] = "Menu Fundo da página";
                    table["Buttons"] = "Botões";
                    table["Menu Lists"] = "Menu Listas";
                    table["Menu Buttons"] = "Menu Botões";
                    table["Main UI"] = "Interface principal";
                    table["Triangle"] = "Triângulo";
                    table["Square"] = "Quadrado";
                    table["Swatches"] = "Amostras";
                    table["Picker"] = "Seletor";
                    table["Lists"] = "Listas";
                    table["color"] = "cor";
                    table["Simple"] = "Simples";
                    table["Detailed"] = "Detalhado";
                    table["Reset selected"] = "Redefinir seleção";
                    table["Reset all"] = "Redefinir tudo";
                    table["Click again"] = "Clique de novo";
                    table["Search..."] = "Pesquisar...";
                    table["No results"] = "Sem resultados";
                    table["Reset category"] = "Redefinir categoria";
                    // Filled with 2, the value reads "Clique de novo para redefinir 2
                    // configuração(ões)". The word with its "(ões)" ending covers singular and
                    // plural together.
                    table["Click again to reset {0} setting(s)"] = "Clique de novo para redefinir {0} configuração(ões)";
                    table["Steam ID scrambler"] = "Embaralhador de Steam ID";
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "Mods que ainda recebem o id real (nomes de DLL, separados por vírgulas):";
                    table["Save"] = "Salvar";
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "Mods em BepInEx/plugins que leem o Steam id de um jogador recebem um número falso. O jogo e o BadScoutWatcher sempre recebem o id real. Não é um cadeado: um mod ainda pode perguntar à Steam diretamente.";
                    table["Custom name"] = "Nome personalizado";
                    table["Name shown to other players:"] = "Nome mostrado aos outros jogadores:";
                    table["Random"] = "Aleatório";
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "Outros jogadores e todos os mods veem este nome em vez do seu nome da Steam, também imediatamente em um lobby em que você já está. As tags de formatação são removidas e o nome é cortado em 32 caracteres. Deixe vazio para manter seu nome.";
                    table["Streamer mode"] = "Modo streamer";
                    // Escaped quotes again: the key contains literal double quotes around its two
                    // sample labels, and the value keeps quotes around its own translated samples.
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "A Vigia do lobby, o aviso de alerta, a lista de jogadores e a página de mods mostram \"Jogador 3\" ou \"Você\" em vez de nomes, e o visualizador de logs fica oculto. As telas do próprio jogo não mudam.";
                    table["Lobby logs"] = "Logs do lobby";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "Ainda não há logs do lobby. Um log é criado quando você entra em um lobby.";
                    // The value equals the key, colon included. Storing it still lets a lookup of
                    // "Lobby:" succeed in this table.
                    table["Lobby:"] = "Lobby:";
                    table["Lobby log"] = "Log do lobby";
                    table["Unity log"] = "Log do Unity";
                    table["BepInEx log"] = "Log do BepInEx";
                    table["Open folder"] = "Abrir pasta";
                    table["Export copy"] = "Exportar cópia";
                    table["Open shared folder"] = "Abrir pasta compartilhada";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "Exportar cópia cria uma cópia limpa do lobby escolhido acima em BSWLobbyLogs/Shared: seu nome de usuário do Windows, endereços IP e ids de conta são removidos, os nomes dos jogadores não.";
                    // Filled with 50, the value reads "Mostrando as últimas 50 linha(s)".
                    table["Showing the last {0} line(s)"] = "Mostrando as últimas {0} linha(s)";
                    table["Hidden while streamer mode is on."] = "Oculto enquanto o modo streamer está ativado.";
                    table["This log is empty."] = "Este log está vazio.";
                    table["This log was not written (it can be switched off in the config)."] = "Este log não foi gravado (pode ser desativado na configuração).";
                    table["Log privacy"] = "Privacidade dos logs";
                    table["Remove my Windows user name and IP addresses from logs"] = "Remover meu nome de usuário do Windows e endereços IP dos logs";
                    table["Keep lobby logs for:"] = "Manter logs do lobby por:";
                    table["Forever"] = "Para sempre";
                    table["1 day"] = "1 dia";
                    table["3 days"] = "3 dias";
                    table["7 days"] = "7 dias";
                    table["30 days"] = "30 dias";
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "Escolher um número apaga imediatamente os logs de lobby mais antigos, e de novo sempre que o jogo ou um lobby começa. Apenas as pastas LobbyLog e os arquivos de log deste mod são tocados.";
                    table["Saved: {0}"] = "Salvo: {0}";
                    table["Could not export: {0}"] = "Não foi possível exportar: {0}";
                    table["RPC Shield"] = "Escudo RPC";
                    table["Anti-Fling Guard"] = "Proteção anti-arremesso";
                    table["Opacity"] = "Opacidade";
                    table["Banner background"] = "Fundo do banner";
                    table["Banner text"] = "Texto do banner";
                    table["Overlay background"] = "Fundo da sobreposição";
                    table["Overlay text"] = "Texto da sobreposição";
                    table["Menu background"] = "Fundo do menu";
                    table["Customize"] = "Personalizar";
                    table["Corner Roundness"] = "Arredondamento dos cantos";
                    table["Color Picker: choose what to color"] = "Seletor de cor: escolha o que colorir";
                    table["Editing: {0}"] = "Editando: {0}";
                    table["Press a key..."] = "Pressione uma tecla...";
                    table["None"] = "Nenhuma";
                    table["Clear"] = "Limpar";
                    table["Reset"] = "Redefinir";
                    table["Extra Detectors"] = "Detectores extras";
                    table["Enable Extra Detectors"] = "Ativar detectores extras";
                    table["Enable all"] = "Ativar todos";
                    table["Disable all"] = "Desativar todos";
                    table["Test banner"] = "Testar banner";
                    table["Reset launcher position"] = "Redefinir posição do lançador";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "Arraste a caixa do lançador para movê-la; ela aparece com este menu fechado.";
                    table["Show Launcher Button"] = "Mostrar botão lançador";
                    table["Original checks"] = "Verificações originais";
                    table["Auto-Kick (Host)"] = "Expulsão automática (anfitrião)";
                    table["Anti-Item Flooding (Host)"] = "Anti-inundação de itens (anfitrião)";
                    table["Refresh"] = "Atualizar";
                    table["● LIVE"] = "● AO VIVO";
                    // The offline label keeps both the bullet and the English word. It is written
                    // out as its own entry all the same.
                    table["● OFFLINE"] = "● OFFLINE";
                    table["Players {0}   Flags {1}   Events {2}"] = "Jogadores {0}   Alertas {1}   Eventos {2}";
                    table["Remote sync: {0}/{1}"] = "Sincronização remota: {0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "Nenhum jogador remoto conectado; as verificações locais de movimento e pouso estão ativas.";
                    table["No players are being tracked yet."] = "Nenhum jogador está sendo rastreado ainda.";
                    table["Not connected to Photon. Join a lobby to track players."] = "Não conectado ao Photon. Entre em um lobby para rastrear jogadores.";
                    table["If other players are present, wait for their character sync packets."] = "Se houver outros jogadores, aguarde os pacotes de sincronização do personagem deles.";
                    // The bracketed host badge gets a translated word here, while the bare "HOST"
                    // entry above kept the English one. Each form is set independently.
                    table["[HOST]"] = "[ANFITRIÃO]";
                    table["[LOCAL]"] = "[LOCAL]";
                    table["[TRUSTED]"] = "[CONFIÁVEL]";
                    table["Cheating"] = "Trapaceando";
                    table["High risk"] = "Risco alto";
                    table["Medium risk"] = "Risco médio";
                    table["Low risk"] = "Risco baixo";
                    table["Clean"] = "Limpo";
                    table["Untrust"] = "Remover confiança";
                    table["Trust"] = "Confiar";
                    table["Unmute"] = "Reativar";
                    table["Mute"] = "Silenciar";
                    table["Kick"] = "Expulsar";
                    table["Ban"] = "Banir";
                    // Filled with "Speed", 10 and "12s", the value reads "Último: Speed  +10  ·
                    // 12s", with the same double spaces and middle dot as the key.
                    table["Latest: {0}  +{1}  ·  {2}"] = "Último: {0}  +{1}  ·  {2}";
                    table["History ({0})"] = "Histórico ({0})";
                    table["Trusted · suspicion scoring is suppressed."] = "Confiável · a pontuação de suspeita está desativada.";
                    table["Local player · movement and landing checks are monitored."] = "Jogador local · as verificações de movimento e pouso são monitoradas.";
                    table["Waiting for remote movement data."] = "Aguardando dados de movimento remoto.";
                    table["No recent movement sync received."] = "Nenhuma sincronização de movimento recente recebida.";
                    table["Movement sync active · no detections recorded."] = "Sincronização de movimento ativa · nenhuma detecção registrada.";
                    table["…and {0} older event(s)"] = "…e {0} evento(s) mais antigo(s)";
                    // Filled with "2.0" and "F8", the value reads "v2.0  ·  F8 para ocultar".
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} para ocultar";
                    table["Lobby Watch"] = "Vigia do lobby";
                    table["Color & Settings"] = "Cor e configurações";
                    table["Blacklist"] = "Lista negra";
                    table["Unblacklist"] = "Tirar da lista";
                    table["Kick blacklisted players and mods (Host)"] = "Expulsar jogadores e mods da lista negra (anfitrião)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "Só o anfitrião da sala pode impedir jogadores; como cliente você só recebe um aviso.";
                    table["Player blacklist ({0})"] = "Jogadores na lista negra ({0})";
                    table["Mod blacklist ({0})"] = "Mods na lista negra ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Ainda não há jogadores na lista negra. Use o botão Lista negra em um jogador no Vigia do lobby.";
                    table["Remove"] = "Remover";
                    table["No blacklisted mods yet."] = "Ainda não há mods na lista negra.";
                    table["Mod name:"] = "Nome do mod:";
                    table["Add"] = "Adicionar";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Um jogador com um mod da lista negra é expulso enquanto o tiver. Ao removê-lo, ele pode entrar de novo. Um nome corresponde a qualquer mod que o contenha.";
                    table["Reset overlay position"] = "Redefinir sobreposição";
                    table["Drag the overlay while this menu is open to move it."] = "Arraste a sobreposição com este menu aberto para movê-la.";
                    table["Text size: {0}%"] = "Tamanho do texto: {0}%";
                    table["Language"] = "Idioma";
                    table["Translations are machine-written; flag text and logs stay English."] = "As traduções são automáticas; avisos e logs continuam em inglês.";
                    table["Menu"] = "Menu";
                    table["Banner"] = "Banner";
                    table["Overlay"] = "Sobreposição";
                    table["Banner title"] = "Título do banner";
                    table["Banner detail"] = "Detalhe do banner";
                    table["Banner accent bar"] = "Barra de destaque do banner";
                    table["Overlay names"] = "Nomes da sobreposição";
                    table["Overlay accent line"] = "Linha de destaque da sobreposição";
                    table["background"] = "fundo";
                    table["title"] = "título";
                    table["detail"] = "detalhe";
                    table["accent bar"] = "barra de destaque";
                    table["names"] = "nomes";
                    table["accent line"] = "linha de destaque";
                    table["Proof"] = "Prueba";
                    table["Strong"] = "Forte";
                    table["Medium"] = "Médio";
                    table["Weak"] = "Fraco";
                    // Capital-F "Item Flood"; the lowercase-f key further down is a separate entry
                    // with the same value.
                    table["Item Flood"] = "Inundação de itens";
                    table["Airborne"] = "No ar";
                    table["Velocity"] = "Velocidade";
                    table["Teleport (original)"] = "Teletransporte (original)";
                    table["Landing / Fall"] = "Pouso / queda";
                    table["Puppeteer"] = "Titereiro";
                    table["Force spam"] = "Spam forçado";
                    table["Foreign revive"] = "Reanimação alheia";
                    table["Self-warp"] = "Autoteletransporte";
                    table["Item from nothing"] = "Item do nada";
                    table["Flight"] = "Voo";
                    table["Noclip"] = "Noclip";
                    table["Endless stamina"] = "Estamina infinita";
                    table["Teleport"] = "Teletransporte";
                    table["No hunger"] = "Sem fome";
                    table["Speed"] = "Velocidade";
                    table["Impossible landing"] = "Pouso impossível";
                    table["Replayed clip"] = "Clipe repetido";
                    table["Earrape"] = "Earrape";
                    table["Not speech"] = "Não é fala";
                    table["Nonstop audio"] = "Áudio contínuo";
                    table["Kick without being host"] = "Expulsar sem ser anfitrião";
                    table["Timer change without being host"] = "Mudança de cronômetro sem ser anfitrião";
                    table["Immune to cold/heat"] = "Imune a frio/calor";
                    table["Super jump"] = "Super pulo";
                    table["Spawn request to host"] = "Pedido de spawn ao anfitrião";
                    table["Impossible item"] = "Item impossível";
                    table["Out-of-biome item"] = "Item fora do bioma";
                    table["Unnatural item"] = "Item não natural";
                    // Lowercase-f "Item flood", kept apart from the capitalised key by the
                    // case-sensitive comparer.
                    table["Item flood"] = "Inundação de itens";
                    table["Forced mute"] = "Silêncio forçado";
                    table["Forced run end"] = "Fim de partida forçado";
                    table["Fling"] = "Arremesso";
                    table["Ignored a kick"] = "Ignorou uma expulsão";
                    table["Impossible push"] = "Empurrão impossível";
                    table["Walking on air"] = "Andar no ar";
                    table["Defying gravity"] = "Desafiar a gravidade";
                    // Ends the Portuguese section. Control leaves the switch and reaches the
                    // return.
                    break;
                // French. Only the exact string "fr" reaches this block; "FR" or "fr-CA" return
                // the empty table.
                case "fr":
                    table["Mods"] = "Mods";
                    table["{0} installed (exact list from BepInEx)"] = "{0} installés (liste exacte de BepInEx)";
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "{0} mod(s), partagés par leur BadScoutWatcher";
                    // Filled with 3 and 2, the value reads "3 identifiés, 2 signal(aux) non
                    // identifié(s)". Both placeholders keep their English order.
                    table["{0} identified, {1} unidentified signal(s)"] = "{0} identifiés, {1} signal(aux) non identifié(s)";
                    table["The plugin list has not been read yet."] = "La liste des plugins n'a pas encore été lue.";
                    table["No mod signals seen from this player yet."] = "Aucun signal de mod vu pour ce joueur pour l'instant.";
                    table["+ {0} more (their list was too long to share in full)"] = "+ {0} de plus (leur liste était trop longue pour être partagée en entier)";
                    table["Not in their shared list (but seen sending data)"] = "Absent de leur liste partagée (mais vu en train d'envoyer des données)";
                    table["Unidentified signals"] = "Signaux non identifiés";
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Une liste partagée est ce que signale le mod du joueur lui-même. Elle peut être modifiée : considérez-la comme une déclaration.";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Seuls les mods qui envoient des données réseau sont visibles. Demandez au joueur d'utiliser BadScoutWatcher pour une liste exacte.";
                    table["Unknown Scout"] = "Scout inconnu";
                    table["No other players"] = "Aucun autre joueur";
                    table["HOST"] = "HÔTE";
                    table["TRUSTED"] = "DE CONFIANCE";
                    table["+{0} more"] = "+{0} de plus";
                    // The French value puts a space before the colon, which the key does not have.
                    // That is allowed because only the English key is compared; a value's
                    // punctuation never affects a lookup.
                    table["Coloring / saturation: {0}"] = "Coloration / saturation : {0}";
                    table["Black / white: {0}"] = "Noir / blanc : {0}";
                    // The same value-side space before the colon appears on this short label. The
                    // key "Hex:" stays exactly as in every other case.
                    table["Hex:"] = "Hex :";
                    table["Apply"] = "Appliquer";
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "Saisissez un code hexadécimal RGB à 6 chiffres, par ex. #B51A68.";
                    // Filled with "Banner", the value reads "Réinitialiser Banner par défaut".
                    table["Reset {0} to default"] = "Réinitialiser {0} par défaut";
                    table["General"] = "Général";
                    table["Open on Startup"] = "Ouvrir au démarrage";
                    table["Show Warning Banner"] = "Afficher la bannière d'alerte";
                    table["Show Player Overlay"] = "Afficher la surcouche des joueurs";
                    table["Colored Player Names"] = "Pseudos des joueurs en couleur";
                    table["Reset overlay position (drag it while this menu is open)"] = "Réinitialiser la position de la surcouche (faites-la glisser menu ouvert)";
                    table["Keybinds"] = "Raccourcis clavier";
                    table["Press any key..."] = "Appuyez sur une touche...";
                    table["Protection Rules"] = "Règles de protection";
                    table["Privacy and Rules"] = "Confidentialité et règles";
                    table["Privacy"] = "Confidentialité";
                    table["Effect:"] = "Effet :";
                    table["Color cycle"] = "Cycle de couleurs";
                    table["Rainbow wave"] = "Vague arc-en-ciel";
                    table["Effect speed: {0}x"] = "Vitesse de l'effet : {0}x";
                    table["Menu top line"] = "Ligne du haut du menu";
                    table["top line"] = "ligne du haut";
                    table["Launcher"] = "Lanceur";
                    table["Launcher button"] = "Bouton du lanceur";
                    table["button"] = "bouton";
                    table["Config"] = "Config";
                    table["Config settings"] = "Paramètres de configuration";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "Chaque modification est enregistrée tout de suite dans le fichier de configuration. Les couleurs se modifient dans le sélecteur de couleurs.";
                    table["Press a key... (Esc cancels, Backspace clears)"] = "Appuyez sur une touche... (Échap annule, Retour arrière efface)";
                    table["No config entries found."] = "Aucune entrée de configuration trouvée.";
                    table["List"] = "Liste";
                    table["Slide"] = "Défiler";
                    table["Text size"] = "Taille du texte";
                    table["No installed mod matches that name."] = "Aucun mod installé ne correspond à ce nom.";
                    // The value frames the button name in « » with spaces inside the marks. These
                    // characters live only in the value; the key is the plain English sentence.
                    table["No known mod matches. Add uses the text you typed."] = "Aucun mod connu ne correspond. « Ajouter » utilise le texte saisi.";
                    // Filled with 7, the value reads "7 résultats de plus".
                    table["{0} more results"] = "{0} résultats de plus";
                    table["Recent players ({0})"] = "Joueurs récents ({0})";
                    table["No players from earlier lobbies yet (this game session)."] = "Aucun joueur de salons précédents pour l'instant (pendant cette session de jeu).";
                    table["Kick blacklisted players"] = "Expulser les joueurs de la liste noire";
                    table["Kick players with blacklisted mods"] = "Expulser les joueurs avec des mods de la liste noire";
                    table["Player name or Steam ID:"] = "Nom du joueur ou ID Steam :";
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "Choisissez un joueur du salon par son nom, ou collez un ID Steam pour bloquer quelqu'un qui n'est pas là. Un nom ne fonctionne que tant que le joueur est dans le salon : le blocage est enregistré avec l'ID de son compte, donc une autre personne portant le même nom n'est jamais expulsée.";
                    table["UI size"] = "Taille de l'interface";
                    table["Page background"] = "Fond de page";
                    table["Menu Page background"] = "Menu Fond de page";
                    table["Buttons"] = "Boutons";
                    table["Menu Lists"] = "Menu Listes";
                    table["Menu Buttons"] = "Menu Boutons";
                    table["Main UI"] = "Interface principale";
                    table["Triangle"] = "Triangle";
                    table["Square"] = "Carré";
                    table["Swatches"] = "Nuancier";
                    table["Picker"] = "Sélecteur";
                    table["Lists"] = "Listes";
                    table["color"] = "couleur";
                    table["Simple"] = "Simple";
                    table["Detailed"] = "Détaillé";
                    table["Reset selected"] = "Réinitialiser la sélection";
                    table["Reset all"] = "Tout réinitialiser";
                    table["Click again"] = "Cliquez encore";
                    table["Search..."] = "Rechercher...";
                    table["No results"] = "Aucun résultat";
                    table["Reset category"] = "Réinitialiser la catégorie";
                    table["Click again to reset {0} setting(s)"] = "Cliquez encore pour réinitialiser {0} réglage(s)";
                    table["Steam ID scrambler"] = "Brouilleur de Steam ID";
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "Mods qui reçoivent encore le vrai id (noms de DLL, séparés par des virgules) :";
                    table["Save"] = "Enregistrer";
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "Les mods de BepInEx/plugins qui lisent le Steam id d'un joueur reçoivent un faux numéro. Le jeu et BadScoutWatcher reçoivent toujours le vrai id. Ce n'est pas un verrou : un mod peut toujours interroger Steam directement.";
                    table["Custom name"] = "Nom personnalisé";
                    table["Name shown to other players:"] = "Nom affiché aux autres joueurs :";
                    table["Random"] = "Aléatoire";
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "Les autres joueurs et tous les mods voient ce nom à la place de votre nom Steam, aussi tout de suite dans un salon où vous êtes déjà. Les balises de mise en forme sont supprimées et le nom est coupé à 32 caractères. Laissez vide pour garder votre nom.";
                    table["Streamer mode"] = "Mode streamer";
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "La surveillance du salon, la bannière d'alerte, la liste des joueurs et la page des mods affichent \"Joueur 3\" ou \"Vous\" au lieu des noms, et le lecteur de journaux est masqué. Les écrans du jeu lui-même ne changent pas.";
                    table["Lobby logs"] = "Journaux du salon";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "Pas encore de journal de salon. Un journal est créé quand vous rejoignez un salon.";
                    table["Lobby:"] = "Salon :";
                    table["Lobby log"] = "Journal du salon";
                    table["Unity log"] = "Journal Unity";
                    table["BepInEx log"] = "Journal BepInEx";
                    table["Open folder"] = "Ouvrir le dossier";
                    table["Export copy"] = "Exporter une copie";
                    table["Open shared folder"] = "Ouvrir le dossier partagé";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "Exporter une copie crée une copie nettoyée du salon choisi ci-dessus dans BSWLobbyLogs/Shared : votre nom d'utilisateur Windows, les adresses IP et les ids de compte sont supprimés, pas les noms des joueurs.";
                    // Filled with 1, the value reads "Affichage des 1 dernière(s) ligne(s)". The
                    // placeholder has moved from the middle of the key to a new spot in the value,
                    // still as {0}.
                    table["Showing the last {0} line(s)"] = "Affichage des {0} dernière(s) ligne(s)";
                    table["Hidden while streamer mode is on."] = "Masqué tant que le mode streamer est activé.";
                    table["This log is empty."] = "Ce journal est vide.";
                    table["This log was not written (it can be switched off in the config)."] = "Ce journal n'a pas été écrit (il peut être désactivé dans la configuration).";
                    table["Log privacy"] = "Confidentialité des journaux";
                    table["Remove my Windows user name and IP addresses from logs"] = "Retirer mon nom d'utilisateur Windows et les adresses IP des journaux";
                    table["Keep lobby logs for:"] = "Conserver les journaux de salon pendant :";
                    table["Forever"] = "Toujours";
                    table["1 day"] = "1 jour";
                    table["3 days"] = "3 jours";
                    table["7 days"] = "7 jours";
                    table["30 days"] = "30 jours";
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "Choisir un nombre supprime tout de suite les journaux de salon plus anciens, et de nouveau à chaque démarrage du jeu ou d'un salon. Seuls les dossiers LobbyLog et les fichiers journaux de ce mod sont touchés.";
                    table["Saved: {0}"] = "Enregistré : {0}";
                    table["Could not export: {0}"] = "Export impossible : {0}";
                    table["RPC Shield"] = "Bouclier RPC";
                    table["Anti-Fling Guard"] = "Garde anti-projection";
                    table["Opacity"] = "Opacité";
                    table["Banner background"] = "Fond de la bannière";
                    table["Banner text"] = "Texte de la bannière";
                    table["Overlay background"] = "Fond de la surcouche";
                    table["Overlay text"] = "Texte de la surcouche";
                    table["Menu background"] = "Fond du menu";
                    table["Customize"] = "Personnaliser";
                    table["Corner Roundness"] = "Arrondi des coins";
                    table["Color Picker: choose what to color"] = "Sélecteur de couleur : choisissez quoi colorer";
                    table["Editing: {0}"] = "Édition : {0}";
                    table["Press a key..."] = "Appuyez sur une touche...";
                    table["None"] = "Aucune";
                    table["Clear"] = "Effacer";
                    // The bare "Reset" key gets an abbreviated value, while "Reset all", "Reset
                    // selected" and the others have full values. The table holds no link between
                    // them, so each value can be as short or as long as its own entry needs.
                    table["Reset"] = "Réinit.";
                    table["Extra Detectors"] = "Détecteurs supplémentaires";
                    table["Enable Extra Detectors"] = "Activer les détecteurs supplémentaires";
                    table["Enable all"] = "Tout activer";
                    table["Disable all"] = "Tout désactiver";
                    table["Test banner"] = "Tester la bannière";
                    table["Reset launcher position"] = "Réinitialiser la position du lanceur";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "Faites glisser la boîte du lanceur pour la déplacer ; elle s'affiche quand ce menu est fermé.";
                    table["Show Launcher Button"] = "Afficher le bouton lanceur";
                    table["Original checks"] = "Vérifications d'origine";
                    table["Auto-Kick (Host)"] = "Expulsion auto (hôte)";
                    table["Anti-Item Flooding (Host)"] = "Anti-inondation d'objets (hôte)";
                    table["Refresh"] = "Actualiser";
                    table["● LIVE"] = "● EN DIRECT";
                    table["● OFFLINE"] = "● HORS LIGNE";
                    // Filled with 4, 2 and 17, the value reads "Joueurs 4   Alertes 2   Événements
                    // 17", keeping the three-space gaps from the key.
                    table["Players {0}   Flags {1}   Events {2}"] = "Joueurs {0}   Alertes {1}   Événements {2}";
                    table["Remote sync: {0}/{1}"] = "Synchro à distance : {0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "Aucun joueur distant connecté ; les vérifications locales de mouvement et d'atterrissage sont actives.";
                    table["No players are being tracked yet."] = "Aucun joueur n'est encore suivi.";
                    table["Not connected to Photon. Join a lobby to track players."] = "Non connecté à Photon. Rejoignez un salon pour suivre les joueurs.";
                    table["If other players are present, wait for their character sync packets."] = "S'il y a d'autres joueurs, attendez leurs paquets de synchronisation de personnage.";
                    table["[HOST]"] = "[HÔTE]";
                    table["[LOCAL]"] = "[LOCAL]";
                    table["[TRUSTED]"] = "[DE CONFIANCE]";
                    table["Cheating"] = "Triche";
                    table["High risk"] = "Risque élevé";
                    table["Medium risk"] = "Risque moyen";
                    table["Low risk"] = "Risque faible";
                    table["Clean"] = "Aucun souci";
                    table["Untrust"] = "Retirer la confiance";
                    table["Trust"] = "Faire confiance";
                    table["Unmute"] = "Réactiver";
                    table["Mute"] = "Couper le son";
                    table["Kick"] = "Expulser";
                    table["Ban"] = "Bannir";
                    // Filled with "Speed", 10 and "12s", the value reads "Dernier : Speed  +10  ·
                    // 12s". The space before the colon exists only in this value.
                    table["Latest: {0}  +{1}  ·  {2}"] = "Dernier : {0}  +{1}  ·  {2}";
                    table["History ({0})"] = "Historique ({0})";
                    table["Trusted · suspicion scoring is suppressed."] = "De confiance · le score de suspicion est désactivé.";
                    table["Local player · movement and landing checks are monitored."] = "Joueur local · les vérifications de mouvement et d'atterrissage sont surveillées.";
                    table["Waiting for remote movement data."] = "En attente des données de mouvement distantes.";
                    table["No recent movement sync received."] = "Aucune synchronisation de mouvement récente reçue.";
                    table["Movement sync active · no detections recorded."] = "Synchronisation du mouvement active · aucune détection enregistrée.";
                    // Filled with 6, the value reads "…et 6 événement(s) plus ancien(s)". The
                    // leading character is the single ellipsis, as in the key.
                    table["…and {0} older event(s)"] = "…et {0} événement(s) plus ancien(s)";
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} pour masquer";
                    table["Lobby Watch"] = "Surveillance du salon";
                    table["Color & Settings"] = "Couleur et réglages";
                    table["Blacklist"] = "Liste noire";
                    table["Unblacklist"] = "Retirer de la liste";
                    table["Kick blacklisted players and mods (Host)"] = "Expulser joueurs et mods de la liste noire (hôte)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "Seul l'hôte peut écarter des joueurs ; en tant que client, vous recevez seulement un avertissement.";
                    table["Player blacklist ({0})"] = "Joueurs en liste noire ({0})";
                    table["Mod blacklist ({0})"] = "Mods en liste noire ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Aucun joueur en liste noire. Utilisez le bouton Liste noire d'un joueur dans Surveillance du salon.";
                    table["Remove"] = "Retirer";
                    table["No blacklisted mods yet."] = "Aucun mod en liste noire.";
                    table["Mod name:"] = "Nom du mod :";
                    table["Add"] = "Ajouter";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Un joueur avec un mod en liste noire est expulsé tant qu'il l'a. Une fois retiré, il peut revenir. Un nom correspond à tout mod qui le contient.";
                    // The short overlay-reset label gets an abbreviated value here. The longer key
                    // with the parenthesised note has its own full sentence.
                    table["Reset overlay position"] = "Réinit. la surcouche";
                    table["Drag the overlay while this menu is open to move it."] = "Faites glisser la surcouche, menu ouvert, pour la déplacer.";
                    // Filled with 120, the value reads "Taille du texte : 120%".
                    table["Text size: {0}%"] = "Taille du texte : {0}%";
                    table["Language"] = "Langue";
                    table["Translations are machine-written; flag text and logs stay English."] = "Les traductions sont automatiques ; les alertes et journaux restent en anglais.";
                    table["Menu"] = "Menu";
                    table["Banner"] = "Bannière";
                    table["Overlay"] = "Surcouche";
                    table["Banner title"] = "Titre de la bannière";
                    table["Banner detail"] = "Détail de la bannière";
                    table["Banner accent bar"] = "Barre d'accent de la bannière";
                    table["Overlay names"] = "Noms de la surcouche";
                    table["Overlay accent line"] = "Ligne d'accent de la surcouche";
                    table["background"] = "fond";
                    table["title"] = "titre";
                    table["detail"] = "détail";
                    table["accent bar"] = "barre d'accent";
                    table["names"] = "noms";
                    table["accent line"] = "ligne d'accent";
                    table["Proof"] = "Preuve";
                    table["Strong"] = "Fort";
                    table["Medium"] = "Moyen";
                    table["Weak"] = "Faible";
                    table["Item Flood"] = "Inondation d'objets";
                    table["Airborne"] = "En l'air";
                    table["Velocity"] = "Vélocité";
                    table["Teleport (original)"] = "Téléportation (origine)";
                    table["Landing / Fall"] = "Atterrissage / chute";
                    table["Puppeteer"] = "Marionnettiste";
                    table["Force spam"] = "Spam forcé";
                    table["Foreign revive"] = "Réanimation étrangère";
                    table["Self-warp"] = "Auto-téléportation";
                    table["Item from nothing"] = "Objet venu de nulle part";
                    table["Flight"] = "Vol";
                    table["Noclip"] = "Noclip";
                    table["Endless stamina"] = "Endurance infinie";
                    table["Teleport"] = "Téléportation";
                    table["No hunger"] = "Sans faim";
                    table["Speed"] = "Vitesse";
                    table["Impossible landing"] = "Atterrissage impossible";
                    table["Replayed clip"] = "Clip rejoué";
                    table["Earrape"] = "Earrape";
                    table["Not speech"] = "Pas de la parole";
                    table["Nonstop audio"] = "Audio sans arrêt";
                    table["Kick without being host"] = "Expulsion sans être hôte";
                    table["Timer change without being host"] = "Changement de minuteur sans être hôte";
                    table["Immune to cold/heat"] = "Immunisé au froid/chaud";
                    table["Super jump"] = "Super saut";
                    table["Spawn request to host"] = "Demande d'apparition à l'hôte";
                    table["Impossible item"] = "Objet impossible";
                    table["Out-of-biome item"] = "Objet hors biome";
                    table["Unnatural item"] = "Objet non naturel";
                    table["Item flood"] = "Inondation d'objets";
                    table["Forced mute"] = "Mute forcé";
                    table["Forced run end"] = "Fin de partie forcée";
                    table["Fling"] = "Projection";
                    table["Ignored a kick"] = "A ignoré une expulsion";
                    table["Impossible push"] = "Poussée impossible";
                    table["Walking on air"] = "Marcher dans les airs";
                    table["Defying gravity"] = "Défier la gravité";
                    // Ends the French section.
                    break;
                // German. Only the exact string "de" reaches this block; "de-DE" or "DE" return
                // the empty table.
                case "de":
                    table["Mods"] = "Mods";
                    table["{0} installed (exact list from BepInEx)"] = "{0} installiert (genaue Liste von BepInEx)";
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "{0} Mod(s), von deren BadScoutWatcher geteilt";
                    // Filled with 3 and 2, the value reads "3 erkannt, 2 unbekannte(s) Signal(e)".
                    // Both placeholders keep their places, and the parenthesised endings cover
                    // singular and plural.
                    table["{0} identified, {1} unidentified signal(s)"] = "{0} erkannt, {1} unbekannte(s) Signal(e)";
                    table["The plugin list has not been read yet."] = "Die Plugin-Liste wurde noch nicht gelesen.";
                    table["No mod signals seen from this player yet."] = "Von diesem Spieler wurden noch keine Mod-Signale gesehen.";
                    table["+ {0} more (their list was too long to share in full)"] = "+ {0} weitere (die Liste war zu lang, um sie vollständig zu teilen)";
                    table["Not in their shared list (but seen sending data)"] = "Nicht in der geteilten Liste (sendet aber Daten)";
                    table["Unidentified signals"] = "Unbekannte Signale";
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Eine geteilte Liste ist das, was der Mod des Spielers selbst meldet. Sie kann verändert werden, also behandle sie als Angabe des Spielers.";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Nur Mods, die Netzwerkdaten senden, sind sichtbar. Bitte den Spieler, BadScoutWatcher zu nutzen, um eine genaue Liste zu erhalten.";
                    table["Unknown Scout"] = "Unbekannter Scout";
                    table["No other players"] = "Keine anderen Spieler";
                    table["HOST"] = "HOST";
                    table["TRUSTED"] = "VERTRAUT";
                    table["+{0} more"] = "+{0} weitere";
                    table["Coloring / saturation: {0}"] = "Färbung / Sättigung: {0}";
                    table["Black / white: {0}"] = "Schwarz / Weiß: {0}";
                    table["Hex:"] = "Hex:";
                    table["Apply"] = "Anwenden";
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "Gib einen 6-stelligen RGB-Hexcode ein, z. B. #B51A68.";
                    // The placeholder moves from the middle of the key to the very start of the
                    // value. Filled with "Banner", it reads "Banner auf Standard zurücksetzen".
                    table["Reset {0} to default"] = "{0} auf Standard zurücksetzen";
                    table["General"] = "Allgemein";
                    table["Open on Startup"] = "Beim Start öffnen";
                    table["Show Warning Banner"] = "Warnbanner anzeigen";
                    table["Show Player Overlay"] = "Spieler-Overlay anzeigen";
                    table["Colored Player Names"] = "Farbige Spielernamen";
                    table["Reset overlay position (drag it while this menu is open)"] = "Overlay-Position zurücksetzen (bei geöffnetem Menü ziehen)";
                    table["Keybinds"] = "Tastenbelegung";
                    table["Press any key..."] = "Beliebige Taste drücken...";
                    table["Protection Rules"] = "Schutzregeln";
                    table["Privacy and Rules"] = "Datenschutz und Regeln";
                    table["Privacy"] = "Datenschutz";
                    table["Effect:"] = "Effekt:";
                    table["Color cycle"] = "Farbwechsel";
                    table["Rainbow wave"] = "Regenbogenwelle";
                    table["Effect speed: {0}x"] = "Effektgeschwindigkeit: {0}x";
                    table["Menu top line"] = "Obere Linie des Menüs";
                    table["top line"] = "obere Linie";
                    table["Launcher"] = "Starter";
                    table["Launcher button"] = "Starter-Button";
                    table["button"] = "Button";
                    table["Config"] = "Konfig";
                    table["Config settings"] = "Konfigurationseinstellungen";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "Jede Änderung wird sofort in der Konfigurationsdatei gespeichert. Farben werden im Farbwähler bearbeitet.";
                    table["Press a key... (Esc cancels, Backspace clears)"] = "Taste drücken... (Esc bricht ab, Rücktaste löscht)";
                    table["No config entries found."] = "Keine Konfigurationseinträge gefunden.";
                    table["List"] = "Liste";
                    table["Slide"] = "Wischen";
                    table["Text size"] = "Textgröße";
                    table["No installed mod matches that name."] = "Kein installierter Mod passt zu diesem Namen.";
                    // The value quotes the button name with German low and high quotation marks.
                    // These characters are only in the value; the key carries no quotation marks.
                    table["No known mod matches. Add uses the text you typed."] = "Kein bekannter Mod passt. „Hinzufügen“ nimmt den eingegebenen Text.";
                    table["{0} more results"] = "{0} weitere Ergebnisse";
                    table["Recent players ({0})"] = "Letzte Spieler ({0})";
                    table["No players from earlier lobbies yet (this game session)."] = "Noch keine Spieler aus früheren Lobbys (in dieser Spielsitzung).";
                    table["Kick blacklisted players"] = "Spieler auf der Blacklist kicken";
                    table["Kick players with blacklisted mods"] = "Spieler mit Mods auf der Blacklist kicken";
                    table["Player name or Steam ID:"] = "Spielername oder Steam-ID:";
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "Wähle einen Spieler aus der Lobby per Name oder füge eine Steam-ID ein, um jemanden zu sperren, der nicht da ist. Ein Name funktioniert nur, solange der Spieler in der Lobby ist: Die Sperre wird mit der Konto-ID gespeichert, deshalb wird nie jemand anderes mit demselben Namen entfernt.";
                    table["UI size"] = "Größe der Oberfläche";
                    table["Page background"] = "Seitenhintergrund";
                    table["Menu Page background"] = "Menü Seitenhintergrund";
                    table["Buttons"] = "Schaltflächen";
                    table["Menu Lists"] = "Menü Listen";
                    table["Menu Buttons"] = "Menü Schaltflächen";
                    table["Main UI"] = "Hauptoberfläche";
                    table["Triangle"] = "Dreieck";
                    table["Square"] = "Quadrat";
                    table["Swatches"] = "Farbfelder";
                    table["Picker"] = "Farbwähler";
                    table["Lists"] = "Listen";
                    table["color"] = "Farbe";
                    table["Simple"] = "Einfach";
                    table["Detailed"] = "Detailliert";
                    table["Reset selected"] = "Auswahl zurücksetzen";
                    table["Reset all"] = "Alle zurücksetzen";
                    table["Click again"] = "Nochmal klicken";
                    table["Search..."] = "Suchen...";
                    table["No results"] = "Keine Ergebnisse";
                    table["Reset category"] = "Kategorie zurücksetzen";
                    // Filled with 3, the value reads "Noch einmal klicken, um 3 Einstellung(en)
                    // zurückzusetzen". The placeholder now sits in the middle of the sentence
                    // instead of near the end.
                    table["Click again to reset {0} setting(s)"] = "Noch einmal klicken, um {0} Einstellung(en) zurückzusetzen";
                    table["Steam ID scrambler"] = "Steam-ID-Verschleierung";
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "Mods, die weiter die echte ID bekommen (DLL-Namen, durch Kommas getrennt):";
                    table["Save"] = "Speichern";
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "Mods in BepInEx/plugins, die die Steam-ID eines Spielers lesen, bekommen stattdessen eine falsche Nummer. Das Spiel und BadScoutWatcher bekommen immer die echte ID. Es ist kein Schloss: Ein Mod kann Steam weiterhin direkt fragen.";
                    table["Custom name"] = "Eigener Name";
                    table["Name shown to other players:"] = "Anderen Spielern angezeigter Name:";
                    table["Random"] = "Zufällig";
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "Andere Spieler und alle Mods sehen diesen Namen statt deines Steam-Namens, auch sofort in einer Lobby, in der du schon bist. Formatierungs-Tags werden entfernt und der Name wird nach 32 Zeichen gekürzt. Leer lassen, um deinen eigenen Namen zu behalten.";
                    table["Streamer mode"] = "Streamer-Modus";
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "Lobby-Überwachung, das Warnbanner, die Spielerliste und die Mod-Seite zeigen \"Spieler 3\" oder \"Du\" statt Namen, und die Protokollansicht wird ausgeblendet. Die Bildschirme des Spiels selbst ändern sich nicht.";
                    table["Lobby logs"] = "Lobby-Protokolle";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "Noch keine Lobby-Protokolle. Ein Protokoll wird erstellt, wenn du einer Lobby beitrittst.";
                    table["Lobby:"] = "Lobby:";
                    table["Lobby log"] = "Lobby-Protokoll";
                    table["Unity log"] = "Unity-Protokoll";
                    table["BepInEx log"] = "BepInEx-Protokoll";
                    table["Open folder"] = "Ordner öffnen";
                    table["Export copy"] = "Kopie exportieren";
                    table["Open shared folder"] = "Geteilten Ordner öffnen";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "Kopie exportieren erstellt eine bereinigte Kopie der oben gewählten Lobby in BSWLobbyLogs/Shared: Dein Windows-Benutzername, IP-Adressen und Konto-IDs werden entfernt, Spielernamen nicht.";
                    // Filled with 50, the value reads "Die letzten 50 Zeile(n) werden angezeigt".
                    // The placeholder moves toward the front of the sentence.
                    table["Showing the last {0} line(s)"] = "Die letzten {0} Zeile(n) werden angezeigt";
                    table["Hidden while streamer mode is on."] = "Ausgeblendet, solange der Streamer-Modus aktiv ist.";
                    table["This log is empty."] = "Dieses Protokoll ist leer.";
                    table["This log was not written (it can be switched off in the config)."] = "Dieses Protokoll wurde nicht geschrieben (es kann in der Konfiguration abgeschaltet werden).";
                    table["Log privacy"] = "Protokoll-Datenschutz";
                    table["Remove my Windows user name and IP addresses from logs"] = "Meinen Windows-Benutzernamen und IP-Adressen aus Protokollen entfernen";
                    table["Keep lobby logs for:"] = "Lobby-Protokolle aufbewahren für:";
                    table["Forever"] = "Für immer";
                    table["1 day"] = "1 Tag";
                    table["3 days"] = "3 Tage";
                    table["7 days"] = "7 Tage";
                    table["30 days"] = "30 Tage";
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "Die Wahl einer Zahl löscht ältere Lobby-Protokolle sofort und erneut bei jedem Start des Spiels oder einer Lobby. Nur die LobbyLog-Ordner und Protokolldateien dieses Mods werden angefasst.";
                    table["Saved: {0}"] = "Gespeichert: {0}";
                    table["Could not export: {0}"] = "Export fehlgeschlagen: {0}";
                    table["RPC Shield"] = "RPC-Schutz";
                    table["Anti-Fling Guard"] = "Anti-Fling-Schutz";
                    table["Opacity"] = "Deckkraft";
                    table["Banner background"] = "Banner-Hintergrund";
                    table["Banner text"] = "Banner-Text";
                    table["Overlay background"] = "Overlay-Hintergrund";
                    table["Overlay text"] = "Overlay-Text";
                    table["Menu background"] = "Menü-Hintergrund";
                    table["Customize"] = "Anpassen";
                    table["Corner Roundness"] = "Eckenrundung";
                    table["Color Picker: choose what to color"] = "Farbwähler: Wähle, was gefärbt wird";
                    table["Editing: {0}"] = "Bearbeitet: {0}";
                    table["Press a key..."] = "Taste drücken...";
                    table["None"] = "Keine";
                    table["Clear"] = "Löschen";
                    table["Reset"] = "Zurücksetzen";
                    table["Extra Detectors"] = "Zusatz-Detektoren";
                    table["Enable Extra Detectors"] = "Zusatz-Detektoren aktivieren";
                    table["Enable all"] = "Alle aktivieren";
                    table["Disable all"] = "Alle deaktivieren";
                    table["Test banner"] = "Banner testen";
                    table["Reset launcher position"] = "Starter-Position zurücksetzen";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "Ziehe das Starter-Feld, um es zu verschieben; es wird angezeigt, solange dieses Menü geschlossen ist.";
                    table["Show Launcher Button"] = "Starter-Button anzeigen";
                    table["Original checks"] = "Ursprüngliche Prüfungen";
                    // The value equals the key, parentheses included. The entry is still written
                    // so that a lookup in the German table finds it.
                    table["Auto-Kick (Host)"] = "Auto-Kick (Host)";
                    table["Anti-Item Flooding (Host)"] = "Anti-Item-Flut (Host)";
                    table["Refresh"] = "Aktualisieren";
                    // The bullet-prefixed status labels are identical to their keys in this
                    // language. Both are still stored as entries.
                    table["● LIVE"] = "● LIVE";
                    table["● OFFLINE"] = "● OFFLINE";
                    // Filled with 4, 2 and 17, the value reads "Spieler 4   Flags 2   Ereignisse
                    // 17".
                    table["Players {0}   Flags {1}   Events {2}"] = "Spieler {0}   Flags {1}   Ereignisse {2}";
                    table["Remote sync: {0}/{1}"] = "Remote-Sync: {0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "Keine Remote-Spieler verbunden; lokale Bewegungs- und Landeprüfungen sind aktiv.";
                    table["No players are being tracked yet."] = "Es werden noch keine Spieler verfolgt.";
                    table["Not connected to Photon. Join a lobby to track players."] = "Nicht mit Photon verbunden. Tritt einer Lobby bei, um Spieler zu verfolgen.";
                    table["If other players are present, wait for their character sync packets."] = "Falls andere Spieler da sind, warte auf deren Charakter-Sync-Pakete.";
                    // In German the bracketed host badge is identical to its key, as is the bare
                    // "HOST" entry above. Both forms are still present as separate keys.
                    table["[HOST]"] = "[HOST]";
                    table["[LOCAL]"] = "[LOKAL]";
                    table["[TRUSTED]"] = "[VERTRAUT]";
                    table["Cheating"] = "Cheating";
                    table["High risk"] = "Hohes Risiko";
                    table["Medium risk"] = "Mittleres Risiko";
                    table["Low risk"] = "Geringes Risiko";
                    table["Clean"] = "Unauffällig";
                    table["Untrust"] = "Vertrauen entziehen";
                    table["Trust"] = "Vertrauen";
                    table["Unmute"] = "Stumm aus";
                    table["Mute"] = "Stumm";
                    table["Kick"] = "Kicken";
                    table["Ban"] = "Bannen";
                    table["Latest: {0}  +{1}  ·  {2}"] = "Zuletzt: {0}  +{1}  ·  {2}";
                    table["History ({0})"] = "Verlauf ({0})";
                    table["Trusted · suspicion scoring is suppressed."] = "Vertraut · Verdachtsbewertung ist deaktiviert.";
                    table["Local player · movement and landing checks are monitored."] = "Lokaler Spieler · Bewegungs- und Landeprüfungen werden überwacht.";
                    table["Waiting for remote movement data."] = "Warte auf Remote-Bewegungsdaten.";
                    table["No recent movement sync received."] = "Keine aktuelle Bewegungs-Synchronisation empfangen.";
                    table["Movement sync active · no detections recorded."] = "Bewegungs-Sync aktiv · keine Erkennungen aufgezeichnet.";
                    // Filled with 6, the value reads "…und 6 ältere(s) Ereignis(se)".
                    table["…and {0} older event(s)"] = "…und {0} ältere(s) Ereignis(se)";
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} zum Ausblenden";
                    table["Lobby Watch"] = "Lobby-Überwachung";
                    table["Color & Settings"] = "Farbe & Einstellungen";
                    table["Blacklist"] = "Blacklist";
                    table["Unblacklist"] = "Von Liste nehmen";
                    table["Kick blacklisted players and mods (Host)"] = "Gesperrte Spieler und Mods kicken (Host)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "Nur der Host kann Spieler fernhalten; als Client erhältst du nur eine Warnung.";
                    table["Player blacklist ({0})"] = "Gesperrte Spieler ({0})";
                    table["Mod blacklist ({0})"] = "Gesperrte Mods ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Noch keine gesperrten Spieler. Nutze den Blacklist-Knopf bei einem Spieler in der Lobby-Überwachung.";
                    table["Remove"] = "Entfernen";
                    table["No blacklisted mods yet."] = "Noch keine gesperrten Mods.";
                    table["Mod name:"] = "Mod-Name:";
                    table["Add"] = "Hinzufügen";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Ein Spieler mit gesperrtem Mod wird gekickt, solange er ihn hat. Nach dem Entfernen kann er wieder beitreten. Ein Name passt zu jedem Mod, der ihn enthält.";
                    table["Reset overlay position"] = "Overlay zurücksetzen";
                    table["Drag the overlay while this menu is open to move it."] = "Ziehe das Overlay bei geöffnetem Menü, um es zu verschieben.";
                    table["Text size: {0}%"] = "Textgröße: {0}%";
                    table["Language"] = "Sprache";
                    table["Translations are machine-written; flag text and logs stay English."] = "Übersetzungen sind maschinell; Flag-Texte und Logs bleiben Englisch.";
                    table["Menu"] = "Menü";
                    table["Banner"] = "Banner";
                    table["Overlay"] = "Overlay";
                    table["Banner title"] = "Banner-Titel";
                    table["Banner detail"] = "Banner-Detail";
                    table["Banner accent bar"] = "Banner-Akzentleiste";
                    table["Overlay names"] = "Overlay-Namen";
                    table["Overlay accent line"] = "Overlay-Akzentlinie";
                    table["background"] = "Hintergrund";
                    table["title"] = "Titel";
                    table["detail"] = "Detail";
                    table["accent bar"] = "Akzentleiste";
                    table["names"] = "Namen";
                    table["accent line"] = "Akzentlinie";
                    table["Proof"] = "Beweis";
                    table["Strong"] = "Stark";
                    table["Medium"] = "Mittel";
                    table["Weak"] = "Schwach";
                    // Capital-F "Item Flood"; the lowercase-f variant further down is a separate
                    // key with the same German value.
                    table["Item Flood"] = "Item-Flut";
                    table["Airborne"] = "In der Luft";
                    table["Velocity"] = "Geschwindigkeit";
                    table["Teleport (original)"] = "Teleport (original)";
                    table["Landing / Fall"] = "Landung / Sturz";
                    table["Puppeteer"] = "Puppenspieler";
                    table["Force spam"] = "Erzwungener Spam";
                    table["Foreign revive"] = "Fremde Wiederbelebung";
                    table["Self-warp"] = "Selbst-Warp";
                    table["Item from nothing"] = "Item aus dem Nichts";
                    table["Flight"] = "Flug";
                    table["Noclip"] = "Noclip";
                    table["Endless stamina"] = "Unendliche Ausdauer";
                    table["Teleport"] = "Teleport";
                    table["No hunger"] = "Kein Hunger";
                    table["Speed"] = "Tempo";
                    table["Impossible landing"] = "Unmögliche Landung";
                    table["Replayed clip"] = "Wiedergegebener Clip";
                    table["Earrape"] = "Earrape";
                    table["Not speech"] = "Keine Sprache";
                    table["Nonstop audio"] = "Dauer-Audio";
                    table["Kick without being host"] = "Kick ohne Host zu sein";
                    table["Timer change without being host"] = "Timer-Änderung ohne Host zu sein";
                    table["Immune to cold/heat"] = "Immun gegen Kälte/Hitze";
                    table["Super jump"] = "Supersprung";
                    table["Spawn request to host"] = "Spawn-Anfrage an den Host";
                    table["Impossible item"] = "Unmögliches Item";
                    table["Out-of-biome item"] = "Item außerhalb des Bioms";
                    table["Unnatural item"] = "Unnatürliches Item";
                    table["Item flood"] = "Item-Flut";
                    table["Forced mute"] = "Erzwungenes Stummschalten";
                    table["Forced run end"] = "Erzwungenes Run-Ende";
                    table["Fling"] = "Fling";
                    table["Ignored a kick"] = "Kick ignoriert";
                    table["Impossible push"] = "Unmöglicher Stoß";
                    table["Walking on air"] = "Auf Luft laufen";
                    table["Defying gravity"] = "Schwerkraft trotzen";
                    // Ends the German section.
                    break;
                // Russian. Only the exact string "ru" reaches this block.
                case "ru":
                    table["Mods"] = "Моды";
                    // The placeholder moves from the front of the key to after a label and colon.
                    // Filled with 12, the value reads "Установлено: 12 (точный список из
                    // BepInEx)".
                    table["{0} installed (exact list from BepInEx)"] = "Установлено: {0} (точный список из BepInEx)";
                    // Filled with 5, the value reads "Модов: 5, переданы их BadScoutWatcher". The
                    // count follows a label, as in the entry above.
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "Модов: {0}, переданы их BadScoutWatcher";
                    // Both placeholders move: {0} follows the first label and {1} comes at the
                    // very end. Filled with 3 and 2, the value reads "Опознано: 3, неопознанных
                    // сигналов: 2". The numbers still line up with the key's arguments because
                    // each placeholder keeps its number.
                    table["{0} identified, {1} unidentified signal(s)"] = "Опознано: {0}, неопознанных сигналов: {1}";
                    table["The plugin list has not been read yet."] = "Список плагинов ещё не прочитан.";
                    table["No mod signals seen from this player yet."] = "От этого игрока пока не замечено сигналов модов.";
                    // Filled with 8, the value reads "+ ещё 8 (их список слишком длинный, чтобы
                    // передать целиком)". The plus sign and the space after it are kept from the
                    // key.
                    table["+ {0} more (their list was too long to share in full)"] = "+ ещё {0} (их список слишком длинный, чтобы передать целиком)";
                    table["Not in their shared list (but seen sending data)"] = "Нет в их списке (но замечен при отправке данных)";
                    table["Unidentified signals"] = "Неопознанные сигналы";
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Переданный список — это то, что сообщает мод самого игрока. Его можно подделать, так что считайте это заявлением игрока.";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Видны только моды, отправляющие сетевые данные. Попросите игрока установить BadScoutWatcher для точного списка.";
                    table["Unknown Scout"] = "Неизвестный скаут";
                    table["No other players"] = "Других игроков нет";
                    table["HOST"] = "ХОСТ";
                    table["TRUSTED"] = "ДОВЕРЕН";
                    // The no-space variant. Filled with 4, the value reads "+ещё 4".
                    table["+{0} more"] = "+ещё {0}";
                    table["Coloring / saturation: {0}"] = "Цвет / насыщенность: {0}";
                    table["Black / white: {0}"] = "Чёрный / белый: {0}";
                    table["Hex:"] = "Hex:";
                    table["Apply"] = "Применить";
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "Введите 6-значный hex-код RGB, например #B51A68.";
                    table["Reset {0} to default"] = "Сбросить {0} по умолчанию";
                    table["General"] = "Общие";
                    table["Open on Startup"] = "Открывать при запуске";
                    table["Show Warning Banner"] = "Показывать баннер предупреждений";
                    table["Show Player Overlay"] = "Показывать оверлей игроков";
                    table["Colored Player Names"] = "Цветные имена игроков";
                    table["Reset overlay position (drag it while this menu is open)"] = "Сбросить позицию оверлея (перетаскивайте его при открытом меню)";
                    table["Keybinds"] = "Горячие клавиши";
                    table["Press any key..."] = "Нажмите любую клавишу...";
                    table["Protection Rules"] = "Правила защиты";
                    table["Privacy and Rules"] = "Конфиденциальность и правила";
                    table["Privacy"] = "Конфиденциальность";
                    table["Effect:"] = "Эффект:";
                    table["Color cycle"] = "Смена цвета";
                    table["Rainbow wave"] = "Радужная волна";
                    table["Effect speed: {0}x"] = "Скорость эффекта: {0}x";
                    table["Menu top line"] = "Верхняя линия меню";
                    table["top line"] = "верхняя линия";
                    table["Launcher"] = "Кнопка запуска";
                    table["Launcher button"] = "Кнопка запуска меню";
                    table["button"] = "кнопка";
                    table["Config"] = "Конфиг";
                    table["Config settings"] = "Настройки конфига";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "Каждое изменение сразу сохраняется в файле конфигурации. Цвета меняются в палитре.";
                    table["Press a key... (Esc cancels, Backspace clears)"] = "Нажмите клавишу... (Esc — отмена, Backspace — очистить)";
                    table["No config entries found."] = "Записи конфигурации не найдены.";
                    table["List"] = "Список";
                    table["Slide"] = "Лента";
                    table["Text size"] = "Размер текста";
                    table["No installed mod matches that name."] = "Нет установленных модов с таким названием.";
                    table["No known mod matches. Add uses the text you typed."] = "Подходящих известных модов нет. «Добавить» использует введённый текст.";
                    // Filled with 7, the value reads "ещё результатов: 7". The placeholder moves
                    // from the start of the key to the end of the value.
                    table["{0} more results"] = "ещё результатов: {0}";
                    table["Recent players ({0})"] = "Недавние игроки ({0})";
                    table["No players from earlier lobbies yet (this game session)."] = "Пока нет игроков из предыдущих лобби (в этой игровой сессии).";
                    table["Kick blacklisted players"] = "Кикать игроков из чёрного списка";
                    table["Kick players with blacklisted mods"] = "Кикать игроков с модами из чёрного списка";
                    table["Player name or Steam ID:"] = "Имя игрока или Steam ID:";
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "Выберите игрока в лобби по имени или вставьте Steam ID, чтобы заблокировать того, кого здесь нет. Имя работает, только пока игрок в лобби: блокировка сохраняется по ID аккаунта, поэтому другой игрок с таким же именем никогда не будет исключён.";
                    table["UI size"] = "Размер интерфейса";
                    table["Page background"] = "Фон страницы";
                    table["Menu Page background"] = "Меню Фон страницы";
                    table["Buttons"] = "Кнопки";
                    table["Menu Lists"] = "Меню Списки";
                    table["Menu Buttons"] = "Меню Кнопки";
                    table["Main UI"] = "Основной интерфейс";
                    table["Triangle"] = "Треугольник";
                    table["Square"] = "Квадрат";
                    table["Swatches"] = "Палитра";
                    table["Picker"] = "Выбор цвета";
                    table["Lists"] = "Списки";
                    table["color"] = "цвет";
                    table["Simple"] = "Просто";
                    table["Detailed"] = "Подробно";
                    table["Reset selected"] = "Сбросить выбранное";
                    table["Reset all"] = "Сбросить всё";
                    table["Click again"] = "Нажмите ещё раз";
                    table["Search..."] = "Поиск...";
                    table["No results"] = "Ничего не найдено";
                    table["Reset category"] = "Сбросить категорию";
                    // Filled with 3, the value reads "Нажмите ещё раз, чтобы сбросить настроек:
                    // 3". The count moves to the end after a colon, so one form of the word serves
                    // every number.
                    table["Click again to reset {0} setting(s)"] = "Нажмите ещё раз, чтобы сбросить настроек: {0}";
                    table["Steam ID scrambler"] = "Подмена Steam ID";
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "Моды, которые всё равно получают настоящий id (имена DLL через запятую):";
                    table["Save"] = "Сохранить";
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "Моды из BepInEx/plugins, читающие Steam id игрока, получают вместо него поддельный номер. Игра и BadScoutWatcher всегда получают настоящий id. Это не замок: мод всё равно может запросить Steam напрямую.";
                    table["Custom name"] = "Своё имя";
                    table["Name shown to other players:"] = "Имя, которое видят другие игроки:";
                    table["Random"] = "Случайное";
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "Другие игроки и все моды видят это имя вместо вашего имени в Steam, сразу же и в лобби, где вы уже находитесь. Теги форматирования удаляются, имя обрезается до 32 символов. Оставьте пустым, чтобы сохранить своё имя.";
                    table["Streamer mode"] = "Режим стримера";
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "Наблюдение за лобби, баннер предупреждений, список игроков и страница модов показывают \"Игрок 3\" или \"Вы\" вместо имён, а просмотр журналов скрыт. Экраны самой игры не меняются.";
                    table["Lobby logs"] = "Журналы лобби";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "Журналов лобби пока нет. Журнал создаётся, когда вы входите в лобби.";
                    table["Lobby:"] = "Лобби:";
                    table["Lobby log"] = "Журнал лобби";
                    table["Unity log"] = "Журнал Unity";
                    table["BepInEx log"] = "Журнал BepInEx";
                    table["Open folder"] = "Открыть папку";
                    table["Export copy"] = "Экспорт копии";
                    table["Open shared folder"] = "Открыть папку для обмена";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "Экспорт копии создаёт очищенную копию выбранного выше лобби в BSWLobbyLogs/Shared: имя пользователя Windows, IP-адреса и id аккаунтов удаляются, имена игроков — нет.";
                    // Filled with 50, the value reads "Показаны последние строки: 50".
                    table["Showing the last {0} line(s)"] = "Показаны последние строки: {0}";
                    table["Hidden while streamer mode is on."] = "Скрыто, пока включён режим стримера.";
                    table["This log is empty."] = "Этот журнал пуст.";
                    table["This log was not written (it can be switched off in the config)."] = "Этот журнал не был записан (его можно отключить в конфигурации).";
                    table["Log privacy"] = "Конфиденциальность журналов";
                    table["Remove my Windows user name and IP addresses from logs"] = "Удалять моё имя пользователя Windows и IP-адреса из журналов";
                    table["Keep lobby logs for:"] = "Хранить журналы лобби:";
                    table["Forever"] = "Всегда";
                    table["1 day"] = "1 день";
                    table["3 days"] = "3 дня";
                    table["7 days"] = "7 дней";
                    table["30 days"] = "30 дней";
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "Выбор числа сразу удаляет более старые журналы лобби, а затем снова при каждом запуске игры или лобби. Затрагиваются только папки LobbyLog и файлы журналов этого мода.";
                    table["Saved: {0}"] = "Сохранено: {0}";
                    table["Could not export: {0}"] = "Не удалось экспортировать: {0}";
                    table["RPC Shield"] = "Щит RPC";
                    table["Anti-Fling Guard"] = "Защита от выбрасывания";
                    table["Opacity"] = "Прозрачность";
                    table["Banner background"] = "Фон баннера";
                    table["Banner text"] = "Текст баннера";
                    table["Overlay background"] = "Фон оверлея";
                    table["Overlay text"] = "Текст оверлея";
                    table["Menu background"] = "Фон меню";
                    table["Customize"] = "Настройка";
                    table["Corner Roundness"] = "Скругление углов";
                    table["Color Picker: choose what to color"] = "Выбор цвета: что раскрашивать";
                    table["Editing: {0}"] = "Редактируется: {0}";
                    table["Press a key..."] = "Нажмите клавишу...";
                    table["None"] = "Нет";
                    table["Clear"] = "Очистить";
                    table["Reset"] = "Сброс";
                    table["Extra Detectors"] = "Доп. детекторы";
                    table["Enable Extra Detectors"] = "Включить доп. детекторы";
                    table["Enable all"] = "Включить все";
                    table["Disable all"] = "Выключить все";
                    table["Test banner"] = "Проверить баннер";
                    table["Reset launcher position"] = "Сбросить позицию кнопки запуска";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "Перетащите кнопку запуска, чтобы переместить её; она видна, когда это меню закрыто.";
                    table["Show Launcher Button"] = "Показывать кнопку запуска";
                    table["Original checks"] = "Исходные проверки";
                    table["Auto-Kick (Host)"] = "Автокик (хост)";
                    table["Anti-Item Flooding (Host)"] = "Защита от флуда предметами (хост)";
                    table["Refresh"] = "Обновить";
                    table["● LIVE"] = "● В СЕТИ";
                    table["● OFFLINE"] = "● НЕ В СЕТИ";
                    // Filled with 4, 2 and 17, the value reads "Игроков 4   Флагов 2   Событий
                    // 17", keeping the three-space gaps.
                    table["Players {0}   Flags {1}   Events {2}"] = "Игроков {0}   Флагов {1}   Событий {2}";
                    table["Remote sync: {0}/{1}"] = "Удалённая синхр.: {0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "Удалённых игроков нет; активны локальные проверки движения и приземления.";
                    table["No players are being tracked yet."] = "Пока никто не отслеживается.";
                    table["Not connected to Photon. Join a lobby to track players."] = "Нет подключения к Photon. Войдите в лобби, чтобы отслеживать игроков.";
                    table["If other players are present, wait for their character sync packets."] = "Если рядом есть другие игроки, дождитесь их пакетов синхронизации персонажа.";
                    table["[HOST]"] = "[ХОСТ]";
                    table["[LOCAL]"] = "[ЛОКАЛЬНЫЙ]";
                    table["[TRUSTED]"] = "[ДОВЕРЕН]";
                    table["Cheating"] = "Читерит";
                    table["High risk"] = "Высокий риск";
                    table["Medium risk"] = "Средний риск";
                    table["Low risk"] = "Низкий риск";
                    table["Clean"] = "Чисто";
                    table["Untrust"] = "Не доверять";
                    table["Trust"] = "Доверять";
                    table["Unmute"] = "Включить звук";
                    table["Mute"] = "Заглушить";
                    table["Kick"] = "Кикнуть";
                    table["Ban"] = "Забанить";
                    table["Latest: {0}  +{1}  ·  {2}"] = "Последнее: {0}  +{1}  ·  {2}";
                    table["History ({0})"] = "История ({0})";
                    table["Trusted · suspicion scoring is suppressed."] = "Доверенный · подсчёт подозрений отключён.";
                    table["Local player · movement and landing checks are monitored."] = "Локальный игрок · проверки движения и приземления активны.";
                    table["Waiting for remote movement data."] = "Ожидание данных о движении.";
                    table["No recent movement sync received."] = "Недавних данных синхронизации движения нет.";
                    table["Movement sync active · no detections recorded."] = "Синхронизация движения активна · срабатываний нет.";
                    // Filled with 6, the value reads "…и ещё 6 старых событий". One fixed form of
                    // the words is used whatever the number.
                    table["…and {0} older event(s)"] = "…и ещё {0} старых событий";
                    // Filled with "2.0" and "F8", the value reads "v2.0  ·  F8 — скрыть". The dash
                    // is part of the Russian value; the English key has none.
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} — скрыть";
                    table["Lobby Watch"] = "Наблюдение за лобби";
                    table["Color & Settings"] = "Цвет и настройки";
                    table["Blacklist"] = "Чёрный список";
                    table["Unblacklist"] = "Убрать из списка";
                    table["Kick blacklisted players and mods (Host)"] = "Кикать игроков и моды из чёрного списка (хост)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "Только хост комнаты может не пускать игроков; клиент получает лишь предупреждение.";
                    table["Player blacklist ({0})"] = "Чёрный список игроков ({0})";
                    table["Mod blacklist ({0})"] = "Чёрный список модов ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Игроков в чёрном списке пока нет. Нажмите «Чёрный список» у игрока в разделе «Наблюдение за лобби».";
                    table["Remove"] = "Удалить";
                    table["No blacklisted mods yet."] = "Модов в чёрном списке пока нет.";
                    table["Mod name:"] = "Название мода:";
                    table["Add"] = "Добавить";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Игрок с модом из чёрного списка кикается, пока этот мод установлен. После удаления мода он снова сможет зайти. Название совпадает с любым модом, содержащим его.";
                    table["Reset overlay position"] = "Сбросить оверлей";
                    table["Drag the overlay while this menu is open to move it."] = "Перетащите оверлей при открытом меню, чтобы переместить его.";
                    table["Text size: {0}%"] = "Размер текста: {0}%";
                    table["Language"] = "Язык";
                    table["Translations are machine-written; flag text and logs stay English."] = "Переводы машинные; тексты флагов и логи остаются на английском.";
                    table["Menu"] = "Меню";
                    table["Banner"] = "Баннер";
                    table["Overlay"] = "Оверлей";
                    table["Banner title"] = "Заголовок баннера";
                    table["Banner detail"] = "Детали баннера";
                    table["Banner accent bar"] = "Акцентная полоса баннера";
                    table["Overlay names"] = "Имена в оверлее";
                    table["Overlay accent line"] = "Акцентная линия оверлея";
                    table["background"] = "фон";
                    table["title"] = "заголовок";
                    table["detail"] = "детали";
                    table["accent bar"] = "акцентная полоса";
                    table["names"] = "имена";
                    table["accent line"] = "акцентная линия";
                    table["Proof"] = "Доказано";
                    table["Strong"] = "Сильный";
                    table["Medium"] = "Средний";
                    table["Weak"] = "Слабый";
                    // Capital-F "Item Flood"; its lowercase-f partner further down is a separate
                    // key.
                    table["Item Flood"] = "Флуд предметами";
                    table["Airborne"] = "В воздухе";
                    table["Velocity"] = "Скорость";
                    table["Teleport (original)"] = "Телепорт (исходный)";
                    table["Landing / Fall"] = "Приземление / падение";
                    table["Puppeteer"] = "Кукловод";
                    table["Force spam"] = "Принудительный спам";
                    table["Foreign revive"] = "Чужое воскрешение";
                    table["Self-warp"] = "Само-телепорт";
                    table["Item from nothing"] = "Предмет из ниоткуда";
                    table["Flight"] = "Полёт";
                    table["Noclip"] = "Noclip";
                    table["Endless stamina"] = "Бесконечная выносливость";
                    table["Teleport"] = "Телепорт";
                    table["No hunger"] = "Без голода";
                    table["Speed"] = "Скорость";
                    table["Impossible landing"] = "Невозможное приземление";
                    table["Replayed clip"] = "Воспроизведённый клип";
                    table["Earrape"] = "Ухо-рвущий звук";
                    table["Not speech"] = "Не речь";
                    table["Nonstop audio"] = "Непрерывный звук";
                    table["Kick without being host"] = "Кик без прав хоста";
                    table["Timer change without being host"] = "Смена таймера без прав хоста";
                    table["Immune to cold/heat"] = "Иммунитет к холоду/жаре";
                    table["Super jump"] = "Суперпрыжок";
                    table["Spawn request to host"] = "Запрос спавна у хоста";
                    table["Impossible item"] = "Невозможный предмет";
                    table["Out-of-biome item"] = "Предмет не из биома";
                    table["Unnatural item"] = "Неестественный предмет";
                    table["Item flood"] = "Флуд предметами";
                    table["Forced mute"] = "Принудительное заглушение";
                    table["Forced run end"] = "Принудительное завершение забега";
                    table["Fling"] = "Выбрасывание";
                    table["Ignored a kick"] = "Проигнорировал кик";
                    table["Impossible push"] = "Невозможный толчок";
                    table["Walking on air"] = "Ходьба по воздуху";
                    table["Defying gravity"] = "Игнорирование гравитации";
                    // Ends the Russian section.
                    break;
                // Turkish. Keys are compared ordinally, never with culture-aware casing, so
                // Turkish letter-case rules play no part in matching keys in this table, and the
                // code "tr" itself is plain ASCII.
                case "tr":
                    table["Mods"] = "Modlar";
                    table["{0} installed (exact list from BepInEx)"] = "{0} yüklü (BepInEx'ten kesin liste)";
                    // The apostrophe in the value sits inside a double-quoted C# string and needs
                    // no escaping. Filled with 5, the value reads "5 mod, BadScoutWatcher'ları
                    // tarafından paylaşıldı".
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "{0} mod, BadScoutWatcher'ları tarafından paylaşıldı";
                    // Filled with 3 and 2, the value reads "3 tanımlandı, 2 tanımsız sinyal". This
                    // value has no plural suffix in parentheses; the noun form stays the same for
                    // every count.
                    table["{0} identified, {1} unidentified signal(s)"] = "{0} tanımlandı, {1} tanımsız sinyal";
                    table["The plugin list has not been read yet."] = "Eklenti listesi henüz okunmadı.";
                    table["No mod signals seen from this player yet."] = "Bu oyuncudan henüz mod sinyali görülmedi.";
                    table["+ {0} more (their list was too long to share in full)"] = "+ {0} tane daha (liste tamamen paylaşılamayacak kadar uzundu)";
                    table["Not in their shared list (but seen sending data)"] = "Paylaşılan listede yok (ama veri gönderirken görüldü)";
                    table["Unidentified signals"] = "Tanımsız sinyaller";
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Paylaşılan liste, oyuncunun kendi modunun bildirdiğidir. Düzenlenebilir, bu yüzden bir beyan olarak değerlendirin.";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Yalnızca ağ verisi gönderen modlar görülebilir. Kesin liste için oyuncudan BadScoutWatcher kullanmasını isteyin.";
                    table["Unknown Scout"] = "Bilinmeyen İzci";
                    table["No other players"] = "Başka oyuncu yok";
                    table["HOST"] = "HOST";
                    table["TRUSTED"] = "GÜVENİLİR";
                    table["+{0} more"] = "+{0} daha";
                    table["Coloring / saturation: {0}"] = "Renklendirme / doygunluk: {0}";
                    table["Black / white: {0}"] = "Siyah / beyaz: {0}";
                    table["Hex:"] = "Hex:";
                    table["Apply"] = "Uygula";
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "6 haneli bir RGB hex kodu girin, örneğin #B51A68.";
                    // The placeholder moves to the front of the value. Filled with "Banner", it
                    // reads "Banner değerini varsayılana sıfırla".
                    table["Reset {0} to default"] = "{0} değerini varsayılana sıfırla";
                    table["General"] = "Genel";
                    table["Open on Startup"] = "Başlangıçta aç";
                    table["Show Warning Banner"] = "Uyarı bannerını göster";
                    table["Show Player Overlay"] = "Oyuncu katmanını göster";
                    table["Colored Player Names"] = "Renkli oyuncu adları";
                    table["Reset overlay position (drag it while this menu is open)"] = "Katman konumunu sıfırla (bu menü açıkken sürükleyin)";
                    table["Keybinds"] = "Tuş atamaları";
                    table["Press any key..."] = "Bir tuşa basın...";
                    table["Protection Rules"] = "Koruma kuralları";
                    table["Privacy and Rules"] = "Gizlilik ve kurallar";
                    table["Privacy"] = "Gizlilik";
                    table["Effect:"] = "Efekt:";
                    table["Color cycle"] = "Renk döngüsü";
                    table["Rainbow wave"] = "Gökkuşağı dalgası";
                    table["Effect speed: {0}x"] = "Efekt hızı: {0}x";
                    table["Menu top line"] = "Menü üst çizgisi";
                    table["top line"] = "üst çizgi";
                    table["Launcher"] = "Başlatıcı";
                    table["Launcher button"] = "Başlatıcı düğmesi";
                    table["button"] = "düğme";
                    table["Config"] = "Yapılandırma";
                    table["Config settings"] = "Yapılandırma ayarları";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "Her değişiklik hemen yapılandırma dosyasına kaydedilir. Renkler renk seçicide düzenlenir.";
                    table["Press a key... (Esc cancels, Backspace clears)"] = "Bir tuşa basın... (Esc iptal eder, Geri tuşu temizler)";
                    table["No config entries found."] = "Yapılandırma girdisi bulunamadı.";
                    table["List"] = "Liste";
                    table["Slide"] = "Kaydır";
                    table["Text size"] = "Metin boyutu";
                    table["No installed mod matches that name."] = "Bu adla eşleşen yüklü mod yok.";
                    table["No known mod matches. Add uses the text you typed."] = "Eşleşen bilinen mod yok. Ekle, yazdığınız metni kullanır.";
                    table["{0} more results"] = "{0} sonuç daha";
                    table["Recent players ({0})"] = "Son oyuncular ({0})";
                    table["No players from earlier lobbies yet (this game session)."] = "Önceki lobilerden henüz oyuncu yok (bu oyun oturumunda).";
                    table["Kick blacklisted players"] = "Kara listedeki oyuncuları at";
                    table["Kick players with blacklisted mods"] = "Kara listedeki modlara sahip oyuncuları at";
                    table["Player name or Steam ID:"] = "Oyuncu adı veya Steam ID:";
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "Lobideki bir oyuncuyu adıyla seçin ya da burada olmayan birini engellemek için bir Steam ID yapıştırın. Ad yalnızca oyuncu lobideyken çalışır: engel hesap kimliğiyle kaydedilir, bu yüzden aynı ada sahip başka biri asla atılmaz.";
                    table["UI size"] = "Arayüz boyutu";
                    table["Page background"] = "Sayfa arka planı";
                    table["Menu Page background"] = "Menü Sayfa arka planı";
                    table["Buttons"] = "Düğmeler";
                    table["Menu Lists"] = "Menü Listeler";
                    table["Menu Buttons"] = "Menü Düğmeler";
                    table["Main UI"] = "Ana arayüz";
                    table["Triangle"] = "Üçgen";
                    table["Square"] = "Kare";
                    table["Swatches"] = "Renk örnekleri";
                    table["Picker"] = "Seçici";
                    table["Lists"] = "Listeler";
                    table["color"] = "renk";
                    table["Simple"] = "Basit";
                    table["Detailed"] = "Ayrıntılı";
                    table["Reset selected"] = "Seçileni sıfırla";
                    table["Reset all"] = "Tümünü sıfırla";
                    table["Click again"] = "Tekrar tıkla";
                    table["Search..."] = "Ara...";
                    table["No results"] = "Sonuç yok";
                    table["Reset category"] = "Kategoriyi sıfırla";
                    // Filled with 3, the value reads "3 ayarı sıfırlamak için tekrar tıklayın".
                    // The count moves from the middle of the key to the start of the value.
                    table["Click again to reset {0} setting(s)"] = "{0} ayarı sıfırlamak için tekrar tıklayın";
                    table["Steam ID scrambler"] = "Steam ID karıştırıcı";
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "Yine de gerçek kimliği alan modlar (DLL adları, virgülle ayrılmış):";
                    table["Save"] = "Kaydet";
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "BepInEx/plugins içindeki ve bir oyuncunun Steam kimliğini okuyan modlar bunun yerine sahte bir numara alır. Oyun ve BadScoutWatcher her zaman gerçek kimliği alır. Bu bir kilit değildir: bir mod yine de doğrudan Steam'e sorabilir.";
                    table["Custom name"] = "Özel ad";
                    table["Name shown to other players:"] = "Diğer oyunculara gösterilen ad:";
                    table["Random"] = "Rastgele";
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "Diğer oyuncular ve tüm modlar Steam adınız yerine bu adı görür, zaten içinde olduğunuz bir lobide de hemen. Biçim etiketleri kaldırılır ve ad 32 karakterde kesilir. Kendi adınızı korumak için boş bırakın.";
                    table["Streamer mode"] = "Yayıncı modu";
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "Lobi izleme, uyarı bandı, oyuncu listesi ve mod sayfası adlar yerine \"Oyuncu 3\" veya \"Sen\" gösterir ve günlük görüntüleyici gizlenir. Oyunun kendi ekranları değişmez.";
                    table["Lobby logs"] = "Lobi günlükleri";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "Henüz lobi günlüğü yok. Bir lobiye katıldığınızda günlük oluşturulur.";
                    table["Lobby:"] = "Lobi:";
                    table["Lobby log"] = "Lobi günlüğü";
                    table["Unity log"] = "Unity günlüğü";
                    table["BepInEx log"] = "BepInEx günlüğü";
                    table["Open folder"] = "Klasörü aç";
                    table["Export copy"] = "Kopyayı dışa aktar";
                    table["Open shared folder"] = "Paylaşılan klasörü aç";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "Kopyayı dışa aktar, yukarıda seçilen lobinin temizlenmiş bir kopyasını BSWLobbyLogs/Shared içinde oluşturur: Windows kullanıcı adınız, IP adresleri ve hesap kimlikleri kaldırılır, oyuncu adları kaldırılmaz.";
                    // Filled with 50, the value reads "Son 50 satır gösteriliyor".
                    table["Showing the last {0} line(s)"] = "Son {0} satır gösteriliyor";
                    table["Hidden while streamer mode is on."] = "Yayıncı modu açıkken gizli.";
                    table["This log is empty."] = "Bu günlük boş.";
                    table["This log was not written (it can be switched off in the config)."] = "Bu günlük yazılmadı (yapılandırmada kapatılabilir).";
                    table["Log privacy"] = "Günlük gizliliği";
                    table["Remove my Windows user name and IP addresses from logs"] = "Windows kullanıcı adımı ve IP adreslerini günlüklerden kaldır";
                    table["Keep lobby logs for:"] = "Lobi günlüklerini şu süre sakla:";
                    table["Forever"] = "Sonsuza kadar";
                    table["1 day"] = "1 gün";
                    table["3 days"] = "3 gün";
                    table["7 days"] = "7 gün";
                    table["30 days"] = "30 gün";
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "Bir sayı seçmek eski lobi günlüklerini hemen siler ve oyun ya da bir lobi her başladığında tekrar siler. Yalnızca bu modun LobbyLog klasörlerine ve günlük dosyalarına dokunulur.";
                    table["Saved: {0}"] = "Kaydedildi: {0}";
                    table["Could not export: {0}"] = "Dışa aktarılamadı: {0}";
                    table["RPC Shield"] = "RPC Kalkanı";
                    table["Anti-Fling Guard"] = "Fırlatma koruması";
                    table["Opacity"] = "Opaklık";
                    table["Banner background"] = "Banner arka planı";
                    table["Banner text"] = "Banner metni";
                    table["Overlay background"] = "Katman arka planı";
                    table["Overlay text"] = "Katman metni";
                    table["Menu background"] = "Menü arka planı";
                    table["Customize"] = "Özelleştir";
                    table["Corner Roundness"] = "Köşe yuvarlaklığı";
                    table["Color Picker: choose what to color"] = "Renk seçici: neyin renklendirileceğini seçin";
                    table["Editing: {0}"] = "Düzenlenen: {0}";
                    table["Press a key..."] = "Bir tuşa basın...";
                    table["None"] = "Yok";
                    table["Clear"] = "Temizle";
                    table["Reset"] = "Sıfırla";
                    table["Extra Detectors"] = "Ek dedektörler";
                    table["Enable Extra Detectors"] = "Ek dedektörleri etkinleştir";
                    table["Enable all"] = "Tümünü etkinleştir";
                    table["Disable all"] = "Tümünü devre dışı bırak";
                    table["Test banner"] = "Banner'ı test et";
                    table["Reset launcher position"] = "Başlatıcı konumunu sıfırla";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "Başlatıcı kutusunu taşımak için sürükleyin; bu menü kapalıyken görünür.";
                    table["Show Launcher Button"] = "Başlatıcı düğmesini göster";
                    table["Original checks"] = "Orijinal kontroller";
                    table["Auto-Kick (Host)"] = "Otomatik atma (Host)";
                    table["Anti-Item Flooding (Host)"] = "Eşya seli engelleme (Host)";
                    table["Refresh"] = "Yenile";
                    table["● LIVE"] = "● CANLI";
                    table["● OFFLINE"] = "● ÇEVRİMDIŞI";
                    // Filled with 4, 2 and 17, the value reads "Oyuncu 4   Bayrak 2   Olay 17",
                    // keeping the three-space gaps.
                    table["Players {0}   Flags {1}   Events {2}"] = "Oyuncu {0}   Bayrak {1}   Olay {2}";
                    table["Remote sync: {0}/{1}"] = "Uzak senkron: {0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "Bağlı uzak oyuncu yok; yerel hareket ve iniş kontrolleri etkin.";
                    table["No players are being tracked yet."] = "Henüz takip edilen oyuncu yok.";
                    table["Not connected to Photon. Join a lobby to track players."] = "Photon'a bağlı değil. Oyuncuları takip etmek için bir lobiye katılın.";
                    table["If other players are present, wait for their character sync packets."] = "Başka oyuncular varsa karakter senkron paketlerini bekleyin.";
                    table["[HOST]"] = "[HOST]";
                    table["[LOCAL]"] = "[YEREL]";
                    table["[TRUSTED]"] = "[GÜVENİLİR]";
                    table["Cheating"] = "Hile yapıyor";
                    table["High risk"] = "Yüksek risk";
                    table["Medium risk"] = "Orta risk";
                    table["Low risk"] = "Düşük risk";
                    table["Clean"] = "Temiz";
                    table["Untrust"] = "Güveni kaldır";
                    table["Trust"] = "Güven";
                    table["Unmute"] = "Sesi aç";
                    table["Mute"] = "Sustur";
                    table["Kick"] = "At";
                    table["Ban"] = "Yasakla";
                    table["Latest: {0}  +{1}  ·  {2}"] = "Son: {0}  +{1}  ·  {2}";
                    table["History ({0})"] = "Geçmiş ({0})";
                    table["Trusted · suspicion scoring is suppressed."] = "Güvenilir · şüphe puanlaması kapalı.";
                    table["Local player · movement and landing checks are monitored."] = "Yerel oyuncu · hareket ve iniş kontrolleri izleniyor.";
                    table["Waiting for remote movement data."] = "Uzak hareket verisi bekleniyor.";
                    table["No recent movement sync received."] = "Yakın zamanda hareket senkronu alınmadı.";
                    table["Movement sync active · no detections recorded."] = "Hareket senkronu etkin · tespit kaydedilmedi.";
                    table["…and {0} older event(s)"] = "…ve {0} eski olay";
                    // The {1} placeholder moves after the Turkish words while {0} keeps its place.
                    // Filled with "2.0" and "F8", the value reads "v2.0  ·  gizlemek için F8".
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  gizlemek için {1}";
                    table["Lobby Watch"] = "Lobi izleme";
                    table["Color & Settings"] = "Renk ve ayarlar";
                    table["Blacklist"] = "Kara liste";
                    table["Unblacklist"] = "Listeden çıkar";
                    table["Kick blacklisted players and mods (Host)"] = "Kara listedeki oyuncu ve modları at (Host)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "Oyuncuları yalnızca oda sahibi engelleyebilir; istemci olarak yalnızca uyarı alırsınız.";
                    table["Player blacklist ({0})"] = "Kara listedeki oyuncular ({0})";
                    table["Mod blacklist ({0})"] = "Kara listedeki modlar ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Henüz kara listede oyuncu yok. Lobi izleme'de bir oyuncunun Kara liste düğmesini kullanın.";
                    table["Remove"] = "Kaldır";
                    table["No blacklisted mods yet."] = "Henüz kara listede mod yok.";
                    table["Mod name:"] = "Mod adı:";
                    table["Add"] = "Ekle";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Kara listedeki modu olan oyuncu, modu taşıdığı sürece atılır. Modu kaldırınca tekrar katılabilir. Bir ad, onu içeren her modla eşleşir.";
                    table["Reset overlay position"] = "Katmanı sıfırla";
                    table["Drag the overlay while this menu is open to move it."] = "Taşımak için bu menü açıkken katmanı sürükleyin.";
                    table["Text size: {0}%"] = "Metin boyutu: {0}%";
                    table["Language"] = "Dil";
                    table["Translations are machine-written; flag text and logs stay English."] = "Çeviriler makine çevirisidir; bayrak metinleri ve günlükler İngilizce kalır.";
                    table["Menu"] = "Menü";
                    table["Banner"] = "Banner";
                    table["Overlay"] = "Katman";
                    table["Banner title"] = "Banner başlığı";
                    table["Banner detail"] = "Banner ayrıntısı";
                    table["Banner accent bar"] = "Banner vurgu çubuğu";
                    table["Overlay names"] = "Katman adları";
                    table["Overlay accent line"] = "Katman vurgu çizgisi";
                    table["background"] = "arka plan";
                    table["title"] = "başlık";
                    table["detail"] = "ayrıntı";
                    table["accent bar"] = "vurgu çubuğu";
                    table["names"] = "adlar";
                    table["accent line"] = "vurgu çizgisi";
                    table["Proof"] = "Kanıt";
                    table["Strong"] = "Güçlü";
                    table["Medium"] = "Orta";
                    table["Weak"] = "Zayıf";
                    // Capital-F "Item Flood"; the lowercase-f key further down is separate.
                    table["Item Flood"] = "Eşya seli";
                    table["Airborne"] = "Havada";
                    table["Velocity"] = "Hız";
                    table["Teleport (original)"] = "Işınlanma (orijinal)";
                    table["Landing / Fall"] = "İniş / düşüş";
                    table["Puppeteer"] = "Kuklacı";
                    table["Force spam"] = "Zorla spam";
                    table["Foreign revive"] = "Yabancı canlandırma";
                    table["Self-warp"] = "Kendini ışınlama";
                    table["Item from nothing"] = "Yoktan eşya";
                    table["Flight"] = "Uçuş";
                    table["Noclip"] = "Noclip";
                    table["Endless stamina"] = "Sınırsız dayanıklılık";
                    table["Teleport"] = "Işınlanma";
                    table["No hunger"] = "Açlık yok";
                    table["Speed"] = "Hız";
                    table["Impossible landing"] = "İmkânsız iniş";
                    table["Replayed clip"] = "Tekrar çalınan klip";
                    table["Earrape"] = "Earrape";
                    table["Not speech"] = "Konuşma değil";
                    table["Nonstop audio"] = "Kesintisiz ses";
                    table["Kick without being host"] = "Host olmadan atma";
                    table["Timer change without being host"] = "Host olmadan zamanlayıcı değişikliği";
                    table["Immune to cold/heat"] = "Soğuk/sıcağa bağışık";
                    table["Super jump"] = "Süper zıplama";
                    table["Spawn request to host"] = "Host'a spawn isteği";
                    table["Impossible item"] = "İmkânsız eşya";
                    table["Out-of-biome item"] = "Biyom dışı eşya";
                    table["Unnatural item"] = "Doğal olmayan eşya";
                    table["Item flood"] = "Eşya seli";
                    table["Forced mute"] = "Zorla susturma";
                    table["Forced run end"] = "Zorla koşu sonu";
                    table["Fling"] = "Fırlatma";
                    table["Ignored a kick"] = "Atılmayı yok saydı";
                    table["Impossible push"] = "İmkânsız itme";
                    table["Walking on air"] = "Havada yürüme";
                    table["Defying gravity"] = "Yerçekimine meydan okuma";
                    // Ends the Turkish section.
                    break;
                // Arabic. The strings are stored in logical order, the order in which the
                // characters were typed. Which way they appear on screen depends on whatever draws
                // them; the table does nothing about text direction.
                case "ar":
                    table["Mods"] = "الإضافات";
                    // The placeholder stays first in logical order. Filled with 12, the value
                    // holds "12" followed by the Arabic words and the Latin-script "BepInEx", all
                    // kept as one string.
                    table["{0} installed (exact list from BepInEx)"] = "{0} مثبّتة (القائمة الدقيقة من BepInEx)";
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "{0} إضافة، شاركها BadScoutWatcher الخاص بهم";
                    // Both placeholders appear in logical order, {0} before {1}. Filled with 3 and
                    // 2, the 3 is inserted where {0} sits and the 2 where {1} sits, whatever
                    // direction the text is later drawn in.
                    table["{0} identified, {1} unidentified signal(s)"] = "تم تحديد {0}، و{1} إشارة غير معروفة";
                    table["The plugin list has not been read yet."] = "لم تتم قراءة قائمة الإضافات بعد.";
                    table["No mod signals seen from this player yet."] = "لم تُرصد أي إشارات إضافات من هذا اللاعب بعد.";
                    table["+ {0} more (their list was too long to share in full)"] = "+ {0} أخرى (القائمة طويلة جدًا لمشاركتها كاملة)";
                    table["Not in their shared list (but seen sending data)"] = "غير موجودة في قائمتهم (لكن رُصد إرسالها بيانات)";
                    table["Unidentified signals"] = "إشارات غير معروفة";
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "القائمة المشتركة هي ما تُبلغ عنه إضافة اللاعب نفسه. يمكن تعديلها، لذا اعتبرها مجرد إقرار.";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "لا يمكن رؤية سوى الإضافات التي ترسل بيانات الشبكة. اطلب من اللاعب تشغيل BadScoutWatcher للحصول على قائمة دقيقة.";
                    table["Unknown Scout"] = "كشّاف مجهول";
                    table["No other players"] = "لا يوجد لاعبون آخرون";
                    table["HOST"] = "المضيف";
                    table["TRUSTED"] = "موثوق";
                    table["+{0} more"] = "+{0} أخرى";
                    table["Coloring / saturation: {0}"] = "التلوين / التشبع: {0}";
                    table["Black / white: {0}"] = "أسود / أبيض: {0}";
                    // The value equals the key. The entry is stored anyway, so a lookup of "Hex:"
                    // succeeds in this table.
                    table["Hex:"] = "Hex:";
                    table["Apply"] = "تطبيق";
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "أدخل رمز RGB سداسي مكوّن من 6 خانات، مثل #B51A68.";
                    table["Reset {0} to default"] = "إعادة {0} إلى الافتراضي";
                    table["General"] = "عام";
                    table["Open on Startup"] = "فتح عند بدء التشغيل";
                    table["Show Warning Banner"] = "إظهار شريط التحذير";
                    table["Show Player Overlay"] = "إظهار طبقة اللاعبين";
                    table["Colored Player Names"] = "أسماء اللاعبين الملوّنة";
                    table["Reset overlay position (drag it while this menu is open)"] = "إعادة موضع الطبقة (اسحبها أثناء فتح هذه القائمة)";
                    table["Keybinds"] = "اختصارات لوحة المفاتيح";
                    table["Press any key..."] = "اضغط أي مفتاح...";
                    table["Protection Rules"] = "قواعد الحماية";
                    table["Privacy and Rules"] = "الخصوصية والقواعد";
                    table["Privacy"] = "الخصوصية";
                    table["Effect:"] = "التأثير:";
                    table["Color cycle"] = "تدرج الألوان";
                    table["Rainbow wave"] = "موجة قوس قزح";
                    table["Effect speed: {0}x"] = "سرعة التأثير: {0}x";
                    table["Menu top line"] = "الخط العلوي للقائمة";
                    table["top line"] = "الخط العلوي";
                    table["Launcher"] = "زر التشغيل";
                    table["Launcher button"] = "زر التشغيل السريع";
                    table["button"] = "الزر";
                    table["Config"] = "الإعدادات";
                    table["Config settings"] = "إعدادات التكوين";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "يُحفظ كل تغيير في ملف التكوين فورًا. تُعدَّل الألوان في منتقي الألوان.";
                    table["Press a key... (Esc cancels, Backspace clears)"] = "اضغط على مفتاح... (Esc للإلغاء، Backspace للمسح)";
                    table["No config entries found."] = "لم يتم العثور على إدخالات تكوين.";
                    table["List"] = "قائمة";
                    table["Slide"] = "تمرير";
                    table["Text size"] = "حجم النص";
                    table["No installed mod matches that name."] = "لا يوجد مود مثبّت يطابق هذا الاسم.";
                    table["No known mod matches. Add uses the text you typed."] = "لا يوجد مود معروف مطابق. يستخدم «إضافة» النص الذي كتبته.";
                    table["{0} more results"] = "{0} نتائج أخرى";
                    table["Recent players ({0})"] = "اللاعبون الأخيرون ({0})";
                    table["No players from earlier lobbies yet (this game session)."] = "لا يوجد لاعبون من لوبيات سابقة بعد (في جلسة اللعب هذه).";
                    table["Kick blacklisted players"] = "طرد اللاعبين في القائمة السوداء";
                    table["Kick players with blacklisted mods"] = "طرد اللاعبين الذين لديهم مودات في القائمة السوداء";
                    table["Player name or Steam ID:"] = "اسم اللاعب أو معرّف Steam:";
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "اختر لاعبًا من اللوبي بالاسم، أو الصق معرّف Steam لحظر شخص غير موجود. الاسم يعمل فقط أثناء وجود اللاعب في اللوبي: يُحفظ الحظر بمعرّف الحساب، لذلك لا يُطرد أبدًا شخص آخر بنفس الاسم.";
                    table["UI size"] = "حجم الواجهة";
                    table["Page background"] = "خلفية الصفحة";
                    // One of the compound "Menu ..." values, made of two Arabic pieces placed side
                    // by side. It is one fixed string; the table does not assemble it from other
                    // entries.
                    table["Menu Page background"] = "القائمة خلفية الصفحة";
                    table["Buttons"] = "الأزرار";
                    table["Menu Lists"] = "القائمة القوائم";
                    table["Menu Buttons"] = "القائمة الأزرار";
                    table["Main UI"] = "الواجهة الرئيسية";
                    table["Triangle"] = "مثلث";
                    table["Square"] = "مربع";
                    table["Swatches"] = "الألوان";
                    table["Picker"] = "منتقي";
                    table["Lists"] = "القوائم";
                    table["color"] = "اللون";
                    table["Simple"] = "بسيط";
                    table["Detailed"] = "مفصل";
                    table["Reset selected"] = "إعادة تعيين المحدد";
                    table["Reset all"] = "إعادة تعيين الكل";
                    table["Click again"] = "انقر مرة أخرى";
                    table["Search..."] = "بحث...";
                    table["No results"] = "لا توجد نتائج";
                    table["Reset category"] = "إعادة ضبط الفئة";
                    // Filled with 3, the value has 3 in the placeholder's place. The noun after it
                    // has one fixed form, with no plural handling in the table.
                    table["Click again to reset {0} setting(s)"] = "انقر مرة أخرى لإعادة ضبط {0} إعداد";
                    table["Steam ID scrambler"] = "مُشوِّش Steam ID";
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "المودات التي تحصل على المعرّف الحقيقي (أسماء DLL مفصولة بفواصل):";
                    table["Save"] = "حفظ";
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "المودات في BepInEx/plugins التي تقرأ Steam id للاعب تحصل على رقم مزيف بدلًا منه. اللعبة وBadScoutWatcher تحصلان دائمًا على المعرّف الحقيقي. هذا ليس قفلًا: يمكن للمود أن يسأل Steam مباشرة.";
                    table["Custom name"] = "اسم مخصص";
                    table["Name shown to other players:"] = "الاسم الظاهر للاعبين الآخرين:";
                    table["Random"] = "عشوائي";
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "يرى اللاعبون الآخرون وكل المودات هذا الاسم بدلًا من اسمك في Steam، وفورًا أيضًا في غرفة أنت فيها بالفعل. تُزال وسوم التنسيق ويُقطع الاسم عند 32 حرفًا. اتركه فارغًا للاحتفاظ باسمك.";
                    table["Streamer mode"] = "وضع البث";
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "تعرض مراقبة الغرفة وشريط التحذير وقائمة اللاعبين وصفحة المودات \"لاعب 3\" أو \"أنت\" بدلًا من الأسماء، ويُخفى عارض السجلات. شاشات اللعبة نفسها لا تتغير.";
                    table["Lobby logs"] = "سجلات الغرفة";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "لا توجد سجلات غرفة بعد. يُنشأ سجل عند انضمامك إلى غرفة.";
                    table["Lobby:"] = "الغرفة:";
                    table["Lobby log"] = "سجل الغرفة";
                    table["Unity log"] = "سجل Unity";
                    table["BepInEx log"] = "سجل BepInEx";
                    table["Open folder"] = "فتح المجلد";
                    table["Export copy"] = "تصدير نسخة";
                    table["Open shared folder"] = "فتح المجلد المشترك";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "تصدير نسخة ينشئ نسخة منظفة من الغرفة المختارة أعلاه في BSWLobbyLogs/Shared: تُزال اسم مستخدم Windows وعناوين IP ومعرّفات الحسابات، ولا تُزال أسماء اللاعبين.";
                    table["Showing the last {0} line(s)"] = "عرض آخر {0} سطر";
                    table["Hidden while streamer mode is on."] = "مخفي أثناء تفعيل وضع البث.";
                    table["This log is empty."] = "هذا السجل فارغ.";
                    table["This log was not written (it can be switched off in the config)."] = "لم يُكتب هذا السجل (يمكن إيقافه من الإعدادات).";
                    table["Log privacy"] = "خصوصية السجلات";
                    table["Remove my Windows user name and IP addresses from logs"] = "إزالة اسم مستخدم Windows وعناوين IP من السجلات";
                    table["Keep lobby logs for:"] = "الاحتفاظ بسجلات الغرفة لمدة:";
                    table["Forever"] = "للأبد";
                    table["1 day"] = "يوم واحد";
                    table["3 days"] = "3 أيام";
                    table["7 days"] = "7 أيام";
                    table["30 days"] = "30 يومًا";
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "اختيار رقم يحذف سجلات الغرفة الأقدم فورًا، ومرة أخرى عند بدء اللعبة أو أي غرفة. لا يُمس إلا مجلدات LobbyLog وملفات السجلات الخاصة بهذا المود.";
                    table["Saved: {0}"] = "تم الحفظ: {0}";
                    table["Could not export: {0}"] = "تعذر التصدير: {0}";
                    table["RPC Shield"] = "درع RPC";
                    table["Anti-Fling Guard"] = "حماية مكافحة القذف";
                    table["Opacity"] = "الشفافية";
                    table["Banner background"] = "خلفية الشريط";
                    table["Banner text"] = "نص الشريط";
                    table["Overlay background"] = "خلفية الطبقة";
                    table["Overlay text"] = "نص الطبقة";
                    table["Menu background"] = "خلفية القائمة";
                    table["Customize"] = "تخصيص";
                    table["Corner Roundness"] = "استدارة الزوايا";
                    table["Color Picker: choose what to color"] = "منتقي الألوان: اختر ما تريد تلوينه";
                    table["Editing: {0}"] = "قيد التعديل: {0}";
                    table["Press a key..."] = "اضغط مفتاحًا...";
                    table["None"] = "لا شيء";
                    table["Clear"] = "مسح";
                    table["Reset"] = "إعادة";
                    table["Extra Detectors"] = "كواشف إضافية";
                    table["Enable Extra Detectors"] = "تفعيل الكواشف الإضافية";
                    table["Enable all"] = "تفعيل الكل";
                    table["Disable all"] = "تعطيل الكل";
                    table["Test banner"] = "اختبار الشريط";
                    table["Reset launcher position"] = "إعادة ضبط موضع زر التشغيل";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "اسحب مربع التشغيل لتحريكه؛ يظهر عندما تكون هذه القائمة مغلقة.";
                    table["Show Launcher Button"] = "إظهار زر التشغيل";
                    table["Original checks"] = "الفحوصات الأصلية";
                    table["Auto-Kick (Host)"] = "طرد تلقائي (المضيف)";
                    table["Anti-Item Flooding (Host)"] = "منع إغراق العناصر (المضيف)";
                    table["Refresh"] = "تحديث";
                    table["● LIVE"] = "● متصل";
                    table["● OFFLINE"] = "● غير متصل";
                    // Filled with 4, 2 and 17, the value keeps the three-space gaps between its
                    // groups, as the key does.
                    table["Players {0}   Flags {1}   Events {2}"] = "اللاعبون {0}   التنبيهات {1}   الأحداث {2}";
                    table["Remote sync: {0}/{1}"] = "المزامنة عن بُعد: {0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "لا يوجد لاعبون عن بُعد متصلون؛ فحوصات الحركة والهبوط المحلية نشطة.";
                    table["No players are being tracked yet."] = "لا يتم تتبع أي لاعب بعد.";
                    table["Not connected to Photon. Join a lobby to track players."] = "غير متصل بـ Photon. انضم إلى غرفة لتتبع اللاعبين.";
                    table["If other players are present, wait for their character sync packets."] = "إذا كان هناك لاعبون آخرون، فانتظر حزم مزامنة شخصياتهم.";
                    table["[HOST]"] = "[المضيف]";
                    table["[LOCAL]"] = "[محلي]";
                    table["[TRUSTED]"] = "[موثوق]";
                    table["Cheating"] = "غش";
                    table["High risk"] = "خطر مرتفع";
                    table["Medium risk"] = "خطر متوسط";
                    table["Low risk"] = "خطر منخفض";
                    table["Clean"] = "نظيف";
                    table["Untrust"] = "إلغاء الثقة";
                    table["Trust"] = "ثقة";
                    table["Unmute"] = "إلغاء الكتم";
                    table["Mute"] = "كتم";
                    table["Kick"] = "طرد";
                    table["Ban"] = "حظر";
                    table["Latest: {0}  +{1}  ·  {2}"] = "الأحدث: {0}  +{1}  ·  {2}";
                    table["History ({0})"] = "السجل ({0})";
                    table["Trusted · suspicion scoring is suppressed."] = "موثوق · تم تعطيل تقييم الاشتباه.";
                    table["Local player · movement and landing checks are monitored."] = "لاعب محلي · يتم رصد فحوصات الحركة والهبوط.";
                    table["Waiting for remote movement data."] = "في انتظار بيانات الحركة عن بُعد.";
                    table["No recent movement sync received."] = "لم تُستلم مزامنة حركة حديثة.";
                    table["Movement sync active · no detections recorded."] = "مزامنة الحركة نشطة · لم تُسجَّل أي عمليات رصد.";
                    // Filled with 6, the value begins with the single ellipsis character followed
                    // by the Arabic text with 6 in place of {0}. Singular and plural forms are
                    // both written into the value, in parentheses.
                    table["…and {0} older event(s)"] = "…و{0} حدث(أحداث) أقدم";
                    // Filled with "2.0" and "F8", the value keeps the literal "v", the middle dot
                    // and the double spaces, with the Arabic word for hiding after the key name.
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} للإخفاء";
                    table["Lobby Watch"] = "مراقبة الغرفة";
                    table["Color & Settings"] = "اللون والإعدادات";
                    table["Blacklist"] = "القائمة السوداء";
                    table["Unblacklist"] = "إزالة من القائمة";
                    table["Kick blacklisted players and mods (Host)"] = "طرد اللاعبين والإضافات في القائمة السوداء (المضيف)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "المضيف وحده يستطيع منع اللاعبين؛ وكعميل تحصل على تحذير فقط.";
                    table["Player blacklist ({0})"] = "اللاعبون في القائمة السوداء ({0})";
                    table["Mod blacklist ({0})"] = "الإضافات في القائمة السوداء ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "لا يوجد لاعبون في القائمة السوداء بعد. استخدم زر القائمة السوداء على لاعب في مراقبة الغرفة.";
                    table["Remove"] = "إزالة";
                    table["No blacklisted mods yet."] = "لا توجد إضافات في القائمة السوداء بعد.";
                    table["Mod name:"] = "اسم الإضافة:";
                    table["Add"] = "إضافة";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "اللاعب الذي لديه إضافة في القائمة السوداء يُطرد ما دامت لديه. وعند إزالتها يمكنه الانضمام مجددًا. يطابق الاسم أي إضافة يحتوي اسمها عليه.";
                    table["Reset overlay position"] = "إعادة موضع الطبقة";
                    table["Drag the overlay while this menu is open to move it."] = "اسحب الطبقة أثناء فتح هذه القائمة لتحريكها.";
                    table["Text size: {0}%"] = "حجم النص: {0}%";
                    table["Language"] = "اللغة";
                    table["Translations are machine-written; flag text and logs stay English."] = "الترجمات آلية؛ تبقى نصوص التنبيهات والسجلات بالإنجليزية.";
                    table["Menu"] = "القائمة";
                    table["Banner"] = "الشريط";
                    table["Overlay"] = "الطبقة";
                    table["Banner title"] = "عنوان الشريط";
                    table["Banner detail"] = "تفاصيل الشريط";
                    table["Banner accent bar"] = "شريط تمييز الشريط";
                    table["Overlay names"] = "أسماء الطبقة";
                    table["Overlay accent line"] = "خط تمييز الطبقة";
                    table["background"] = "الخلفية";
                    table["title"] = "العنوان";
                    table["detail"] = "التفاصيل";
                    table["accent bar"] = "شريط التمييز";
                    table["names"] = "الأسماء";
                    table["accent line"] = "خط التمييز";
                    table["Proof"] = "دليل";
                    table["Strong"] = "قوي";
                    table["Medium"] = "متوسط";
                    table["Weak"] = "ضعيف";
                    // Capital-F "Item Flood"; the lowercase-f key further down is separate.
                    table["Item Flood"] = "إغراق العناصر";
                    table["Airborne"] = "في الهواء";
                    table["Velocity"] = "السرعة";
                    table["Teleport (original)"] = "انتقال آني (الأصلي)";
                    table["Landing / Fall"] = "الهبوط / السقوط";
                    table["Puppeteer"] = "محرّك الدمى";
                    table["Force spam"] = "سبام إجباري";
                    table["Foreign revive"] = "إنعاش غريب";
                    table["Self-warp"] = "انتقال ذاتي";
                    table["Item from nothing"] = "عنصر من العدم";
                    table["Flight"] = "طيران";
                    table["Noclip"] = "اختراق الجدران";
                    table["Endless stamina"] = "تحمّل لا نهائي";
                    table["Teleport"] = "انتقال آني";
                    table["No hunger"] = "بلا جوع";
                    table["Speed"] = "السرعة";
                    table["Impossible landing"] = "هبوط مستحيل";
                    table["Replayed clip"] = "مقطع معاد تشغيله";
                    table["Earrape"] = "صوت مزعج";
                    table["Not speech"] = "ليس كلامًا";
                    table["Nonstop audio"] = "صوت متواصل";
                    table["Kick without being host"] = "طرد دون أن يكون مضيفًا";
                    table["Timer change without being host"] = "تغيير المؤقت دون أن يكون مضيفًا";
                    table["Immune to cold/heat"] = "محصّن من البرد/الحر";
                    table["Super jump"] = "قفزة خارقة";
                    table["Spawn request to host"] = "طلب توليد إلى المضيف";
                    table["Impossible item"] = "عنصر مستحيل";
                    table["Out-of-biome item"] = "عنصر خارج البيئة";
                    table["Unnatural item"] = "عنصر غير طبيعي";
                    table["Item flood"] = "إغراق العناصر";
                    table["Forced mute"] = "كتم إجباري";
                    table["Forced run end"] = "إنهاء الجولة قسرًا";
                    table["Fling"] = "قذف";
                    table["Ignored a kick"] = "تجاهل الطرد";
                    table["Impossible push"] = "دفع مستحيل";
                    table["Walking on air"] = "المشي في الهواء";
                    table["Defying gravity"] = "تحدّي الجاذبية";
                    // Ends the Arabic section.
                    break;
                // Chinese. Only the exact string "zh" reaches this block; "zh-CN", "zh-TW" or
                // "zh-Hans" return the empty table.
                case "zh":
                    table["Mods"] = "模组";
                    // Filled with 12, the value reads "已安装 12 个(来自 BepInEx 的准确列表)". The
                    // parentheses and commas in some Chinese values are ASCII, while others use
                    // full-width forms. Either is just text, since only keys are compared.
                    table["{0} installed (exact list from BepInEx)"] = "已安装 {0} 个(来自 BepInEx 的准确列表)";
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "{0} 个模组,由对方的 BadScoutWatcher 共享";
                    table["{0} identified, {1} unidentified signal(s)"] = "已识别 {0} 个,未识别信号 {1} 个";
                    table["The plugin list has not been read yet."] = "尚未读取插件列表。";
                    table["No mod signals seen from this player yet."] = "尚未发现该玩家的模组信号。";
                    // This value drops the "+ " that the English key starts with and keeps only
                    // the placeholder. Filled with 8, it begins "另有 8 个".
                    table["+ {0} more (their list was too long to share in full)"] = "另有 {0} 个(列表太长,无法完整共享)";
                    table["Not in their shared list (but seen sending data)"] = "不在其共享列表中(但检测到其发送数据)";
                    table["Unidentified signals"] = "未识别的信号";
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "共享列表是玩家自己的模组所报告的内容。它可以被修改,请仅视为玩家的自我声明。";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "只能看到会发送网络数据的模组。请让该玩家运行 BadScoutWatcher 以获得准确列表。";
                    table["Unknown Scout"] = "未知童子军";
                    table["No other players"] = "没有其他玩家";
                    table["HOST"] = "房主";
                    table["TRUSTED"] = "信任";
                    // The no-space "+{0} more" key maps to the same wording as the spaced key
                    // above. Filled with 4, it reads "另有 4 个".
                    table["+{0} more"] = "另有 {0} 个";
                    table["Coloring / saturation: {0}"] = "着色 / 饱和度:{0}";
                    table["Black / white: {0}"] = "黑 / 白:{0}";
                    // The short label gets a translated word followed by an ASCII colon. The key
                    // keeps the English "Hex:" as in every case.
                    table["Hex:"] = "十六进制:";
                    table["Apply"] = "应用";
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "输入 6 位 RGB 十六进制代码,例如 #B51A68。";
                    // The placeholder sits between Chinese characters with no spaces around it.
                    // Filled with "Banner", the value reads "将Banner恢复默认".
                    table["Reset {0} to default"] = "将{0}恢复默认";
                    table["General"] = "常规";
                    table["Open on Startup"] = "启动时打开";
                    table["Show Warning Banner"] = "显示警告横幅";
                    table["Show Player Overlay"] = "显示玩家浮层";
                    table["Colored Player Names"] = "彩色玩家名称";
                    table["Reset overlay position (drag it while this menu is open)"] = "重置浮层位置(菜单打开时可拖动浮层)";
                    table["Keybinds"] = "按键设置";
                    table["Press any key..."] = "请按任意键...";
                    table["Protection Rules"] = "防护规则";
                    table["Privacy and Rules"] = "隐私与规则";
                    table["Privacy"] = "隐私";
                    // This value ends in a full-width colon, while "Coloring / saturation" above
                    // uses an ASCII one. Both are just characters in values; keys are unaffected.
                    table["Effect:"] = "效果：";
                    table["Color cycle"] = "颜色循环";
                    table["Rainbow wave"] = "彩虹波";
                    table["Effect speed: {0}x"] = "效果速度：{0}x";
                    table["Menu top line"] = "菜单顶部线条";
                    table["top line"] = "顶部线条";
                    table["Launcher"] = "启动器";
                    table["Launcher button"] = "启动器按钮";
                    table["button"] = "按钮";
                    table["Config"] = "配置";
                    table["Config settings"] = "配置设置";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "每次更改都会立即保存到配置文件。颜色请在取色器中编辑。";
                    table["Press a key... (Esc cancels, Backspace clears)"] = "请按一个键...（Esc 取消，Backspace 清除）";
                    table["No config entries found."] = "未找到配置项。";
                    table["List"] = "列表";
                    table["Slide"] = "滑动";
                    table["Text size"] = "文字大小";
                    table["No installed mod matches that name."] = "没有已安装的模组匹配该名称。";
                    table["No known mod matches. Add uses the text you typed."] = "没有匹配的已知模组。“添加”会使用你输入的文字。";
                    // Filled with 7, the value reads "还有 7 个结果". The placeholder moves from the
                    // front of the key into the middle of the value.
                    table["{0} more results"] = "还有 {0} 个结果";
                    table["Recent players ({0})"] = "最近的玩家（{0}）";
                    table["No players from earlier lobbies yet (this game session)."] = "本次游戏中还没有来自之前大厅的玩家。";
                    table["Kick blacklisted players"] = "踢出黑名单玩家";
                    table["Kick players with blacklisted mods"] = "踢出拥有黑名单模组的玩家";
                    table["Player name or Steam ID:"] = "玩家名称或 Steam ID：";
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "按名称从大厅中选择玩家，或粘贴 Steam ID 来屏蔽不在场的人。名称只在玩家处于大厅时有效：屏蔽按账号 ID 保存，所以不会误踢同名的其他人。";
                    table["UI size"] = "界面大小";
                    table["Page background"] = "页面背景";
                    table["Menu Page background"] = "菜单 页面背景";
                    table["Buttons"] = "按钮";
                    table["Menu Lists"] = "菜单 列表";
                    table["Menu Buttons"] = "菜单 按钮";
                    table["Main UI"] = "主界面";
                    table["Triangle"] = "三角形";
                    table["Square"] = "方形";
                    table["Swatches"] = "色板";
                    table["Picker"] = "拾色器";
                    table["Lists"] = "列表";
                    table["color"] = "颜色";
                    table["Simple"] = "简单";
                    table["Detailed"] = "详细";
                    table["Reset selected"] = "重置所选";
                    table["Reset all"] = "全部重置";
                    table["Click again"] = "再点一次";
                    table["Search..."] = "搜索...";
                    table["No results"] = "没有结果";
                    table["Reset category"] = "重置此分类";
                    table["Click again to reset {0} setting(s)"] = "再点一次以重置 {0} 项设置";
                    table["Steam ID scrambler"] = "Steam ID 混淆";
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "仍获取真实 id 的模组（DLL 名称，用逗号分隔）：";
                    table["Save"] = "保存";
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "BepInEx/plugins 中读取玩家 Steam id 的模组会得到一个假号码。游戏和 BadScoutWatcher 始终得到真实 id。这不是锁：模组仍可直接向 Steam 询问。";
                    table["Custom name"] = "自定义名称";
                    table["Name shown to other players:"] = "显示给其他玩家的名称：";
                    table["Random"] = "随机";
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "其他玩家和所有模组会看到此名称而不是你的 Steam 名称，在你已加入的大厅中也会立即生效。格式标签会被移除，名称最多 32 个字符。留空则保留你自己的名称。";
                    table["Streamer mode"] = "主播模式";
                    // The escaped quotes are ASCII double quotes in both key and value. The
                    // placeholder text inside the quotes is translated in the value.
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "大厅监控、警告横幅、玩家列表和模组页面会显示\"玩家 3\"或\"你\"而不是名称，日志查看器会被隐藏。游戏自身的界面不会改变。";
                    table["Lobby logs"] = "大厅日志";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "还没有大厅日志。加入大厅时会创建日志。";
                    table["Lobby:"] = "大厅：";
                    table["Lobby log"] = "大厅日志";
                    table["Unity log"] = "Unity 日志";
                    table["BepInEx log"] = "BepInEx 日志";
                    table["Open folder"] = "打开文件夹";
                    table["Export copy"] = "导出副本";
                    table["Open shared folder"] = "打开共享文件夹";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "导出副本会在 BSWLobbyLogs/Shared 中为上面选择的大厅生成一份清理过的副本：你的 Windows 用户名、IP 地址和账号 id 会被移除，玩家名称不会。";
                    table["Showing the last {0} line(s)"] = "显示最后 {0} 行";
                    table["Hidden while streamer mode is on."] = "主播模式开启时隐藏。";
                    table["This log is empty."] = "此日志为空。";
                    table["This log was not written (it can be switched off in the config)."] = "此日志未写入（可在配置中关闭）。";
                    table["Log privacy"] = "日志隐私";
                    table["Remove my Windows user name and IP addresses from logs"] = "从日志中移除我的 Windows 用户名和 IP 地址";
                    table["Keep lobby logs for:"] = "大厅日志保留时间：";
                    table["Forever"] = "永久";
                    table["1 day"] = "1 天";
                    table["3 days"] = "3 天";
                    table["7 days"] = "7 天";
                    table["30 days"] = "30 天";
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "选择数字会立即删除更早的大厅日志，并在每次游戏或大厅启动时再次删除。只会处理此模组自己的 LobbyLog 文件夹和日志文件。";
                    table["Saved: {0}"] = "已保存：{0}";
                    table["Could not export: {0}"] = "无法导出：{0}";
                    table["RPC Shield"] = "RPC 护盾";
                    table["Anti-Fling Guard"] = "防甩飞保护";
                    table["Opacity"] = "不透明度";
                    table["Banner background"] = "横幅背景";
                    table["Banner text"] = "横幅文字";
                    table["Overlay background"] = "浮层背景";
                    table["Overlay text"] = "浮层文字";
                    table["Menu background"] = "菜单背景";
                    table["Customize"] = "自定义";
                    table["Corner Roundness"] = "圆角";
                    table["Color Picker: choose what to color"] = "取色器:选择要着色的项目";
                    table["Editing: {0}"] = "正在编辑:{0}";
                    table["Press a key..."] = "请按键...";
                    table["None"] = "无";
                    table["Clear"] = "清除";
                    table["Reset"] = "重置";
                    table["Extra Detectors"] = "额外检测器";
                    table["Enable Extra Detectors"] = "启用额外检测器";
                    table["Enable all"] = "全部启用";
                    table["Disable all"] = "全部禁用";
                    table["Test banner"] = "测试横幅";
                    table["Reset launcher position"] = "重置启动按钮位置";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "拖动启动按钮即可移动；此菜单关闭时会显示该按钮。";
                    table["Show Launcher Button"] = "显示启动按钮";
                    table["Original checks"] = "原始检测";
                    table["Auto-Kick (Host)"] = "自动踢出(房主)";
                    table["Anti-Item Flooding (Host)"] = "防物品刷屏(房主)";
                    table["Refresh"] = "刷新";
                    table["● LIVE"] = "● 在线";
                    table["● OFFLINE"] = "● 离线";
                    // Filled with 4, 2 and 17, the value reads "玩家 4   标记 2   事件 17", keeping the
                    // three-space gaps.
                    table["Players {0}   Flags {1}   Events {2}"] = "玩家 {0}   标记 {1}   事件 {2}";
                    table["Remote sync: {0}/{1}"] = "远程同步:{0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "没有连接的远程玩家;本地移动和落地检测已启用。";
                    table["No players are being tracked yet."] = "尚未追踪任何玩家。";
                    table["Not connected to Photon. Join a lobby to track players."] = "未连接到 Photon。加入大厅后即可追踪玩家。";
                    table["If other players are present, wait for their character sync packets."] = "如果有其他玩家,请等待他们的角色同步数据包。";
                    table["[HOST]"] = "[房主]";
                    table["[LOCAL]"] = "[本地]";
                    table["[TRUSTED]"] = "[信任]";
                    table["Cheating"] = "作弊";
                    table["High risk"] = "高风险";
                    table["Medium risk"] = "中风险";
                    table["Low risk"] = "低风险";
                    table["Clean"] = "正常";
                    table["Untrust"] = "取消信任";
                    table["Trust"] = "信任";
                    table["Unmute"] = "取消静音";
                    table["Mute"] = "静音";
                    table["Kick"] = "踢出";
                    table["Ban"] = "封禁";
                    table["Latest: {0}  +{1}  ·  {2}"] = "最新:{0}  +{1}  ·  {2}";
                    // Filled with 12, the value reads "历史 (12)". The space before the parenthesis
                    // is kept from the English key.
                    table["History ({0})"] = "历史 ({0})";
                    table["Trusted · suspicion scoring is suppressed."] = "已信任 · 不计算嫌疑分数。";
                    table["Local player · movement and landing checks are monitored."] = "本地玩家 · 正在监控移动和落地检测。";
                    table["Waiting for remote movement data."] = "正在等待远程移动数据。";
                    table["No recent movement sync received."] = "最近未收到移动同步数据。";
                    table["Movement sync active · no detections recorded."] = "移动同步正常 · 未记录到检测。";
                    table["…and {0} older event(s)"] = "…以及 {0} 个更早的事件";
                    // Filled with "2.0" and "F8", the value reads "v2.0  ·  按 F8 隐藏". The key name
                    // now sits between two Chinese words.
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  按 {1} 隐藏";
                    table["Lobby Watch"] = "大厅监控";
                    table["Color & Settings"] = "颜色与设置";
                    table["Blacklist"] = "黑名单";
                    table["Unblacklist"] = "移出黑名单";
                    table["Kick blacklisted players and mods (Host)"] = "踢出黑名单中的玩家和模组(房主)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "只有房主能阻止玩家进入;作为客户端只会收到警告。";
                    table["Player blacklist ({0})"] = "玩家黑名单 ({0})";
                    table["Mod blacklist ({0})"] = "模组黑名单 ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "暂无黑名单玩家。请在大厅监控中使用玩家旁的“黑名单”按钮。";
                    table["Remove"] = "移除";
                    table["No blacklisted mods yet."] = "暂无黑名单模组。";
                    table["Mod name:"] = "模组名称:";
                    table["Add"] = "添加";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "拥有黑名单模组的玩家在持有该模组期间会被踢出;移除后可再次加入。名称会匹配所有包含它的模组。";
                    table["Reset overlay position"] = "重置浮层位置";
                    table["Drag the overlay while this menu is open to move it."] = "菜单打开时拖动浮层即可移动。";
                    table["Text size: {0}%"] = "文字大小:{0}%";
                    table["Language"] = "语言";
                    table["Translations are machine-written; flag text and logs stay English."] = "翻译为机器翻译;标记文本和日志仍为英文。";
                    table["Menu"] = "菜单";
                    table["Banner"] = "横幅";
                    table["Overlay"] = "浮层";
                    table["Banner title"] = "横幅标题";
                    table["Banner detail"] = "横幅详情";
                    table["Banner accent bar"] = "横幅强调条";
                    table["Overlay names"] = "浮层名称";
                    table["Overlay accent line"] = "浮层强调线";
                    table["background"] = "背景";
                    table["title"] = "标题";
                    table["detail"] = "详情";
                    table["accent bar"] = "强调条";
                    table["names"] = "名称";
                    table["accent line"] = "强调线";
                    table["Proof"] = "确凿";
                    table["Strong"] = "强";
                    table["Medium"] = "中";
                    table["Weak"] = "弱";
                    // Capital-F "Item Flood"; the lowercase-f key further down is separate.
                    table["Item Flood"] = "物品刷屏";
                    table["Airborne"] = "滞空";
                    table["Velocity"] = "速度";
                    table["Teleport (original)"] = "传送(原始)";
                    table["Landing / Fall"] = "落地 / 坠落";
                    table["Puppeteer"] = "操纵者";
                    table["Force spam"] = "强制刷屏";
                    table["Foreign revive"] = "异常复活";
                    table["Self-warp"] = "自我传送";
                    table["Item from nothing"] = "凭空物品";
                    table["Flight"] = "飞行";
                    table["Noclip"] = "穿墙";
                    table["Endless stamina"] = "无限体力";
                    table["Teleport"] = "传送";
                    table["No hunger"] = "无饥饿";
                    table["Speed"] = "速度";
                    table["Impossible landing"] = "不可能的落地";
                    table["Replayed clip"] = "回放片段";
                    table["Earrape"] = "爆音";
                    table["Not speech"] = "非语音";
                    table["Nonstop audio"] = "持续音频";
                    table["Kick without being host"] = "非房主踢人";
                    table["Timer change without being host"] = "非房主修改计时器";
                    table["Immune to cold/heat"] = "免疫冷热";
                    table["Super jump"] = "超级跳跃";
                    table["Spawn request to host"] = "向房主请求生成";
                    table["Impossible item"] = "不可能的物品";
                    table["Out-of-biome item"] = "非本区域物品";
                    table["Unnatural item"] = "非自然物品";
                    table["Item flood"] = "物品刷屏";
                    table["Forced mute"] = "强制静音";
                    table["Forced run end"] = "强制结束本局";
                    table["Fling"] = "甩飞";
                    table["Ignored a kick"] = "无视踢出";
                    table["Impossible push"] = "不可能的推力";
                    table["Walking on air"] = "空中行走";
                    table["Defying gravity"] = "无视重力";
                    // Ends the Chinese section.
                    break;
                // Japanese. Only the exact string "ja" reaches this block; the country code "jp"
                // is not matched.
                case "ja":
                    // The value is uppercase Latin text. It is still a real entry, so a lookup of
                    // "Mods" in this table succeeds.
                    table["Mods"] = "MOD";
                    table["{0} installed (exact list from BepInEx)"] = "{0} 個インストール済み(BepInEx の正確なリスト)";
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "{0} 個の MOD(相手の BadScoutWatcher が共有)";
                    table["{0} identified, {1} unidentified signal(s)"] = "{0} 個を特定、不明なシグナル {1} 件";
                    table["The plugin list has not been read yet."] = "プラグイン一覧はまだ読み込まれていません。";
                    table["No mod signals seen from this player yet."] = "このプレイヤーの MOD シグナルはまだ確認されていません。";
                    table["+ {0} more (their list was too long to share in full)"] = "ほか {0} 個(リストが長すぎて全部は共有できませんでした)";
                    table["Not in their shared list (but seen sending data)"] = "共有リストにない(ただしデータ送信を確認)";
                    table["Unidentified signals"] = "不明なシグナル";
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "共有リストはプレイヤー自身の MOD が報告した内容です。編集できるため、自己申告として扱ってください。";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "ネットワークデータを送信する MOD のみ確認できます。正確なリストはプレイヤーに BadScoutWatcher を使ってもらってください。";
                    table["Unknown Scout"] = "不明なスカウト";
                    table["No other players"] = "他のプレイヤーなし";
                    table["HOST"] = "ホスト";
                    table["TRUSTED"] = "信頼済み";
                    // Filled with 4, the value reads "他 4 人". The plus sign from the key is
                    // dropped in this language.
                    table["+{0} more"] = "他 {0} 人";
                    table["Coloring / saturation: {0}"] = "色づけ / 彩度:{0}";
                    table["Black / white: {0}"] = "黒 / 白:{0}";
                    // The short label is rendered with digits and kanji followed by an ASCII
                    // colon. The English key stays "Hex:".
                    table["Hex:"] = "16進数:";
                    table["Apply"] = "適用";
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "6 桁の RGB 16進コードを入力してください(例:#B51A68)。";
                    // The placeholder sits directly against the Japanese text. Filled with
                    // "Banner", the value reads "Bannerを初期値に戻す".
                    table["Reset {0} to default"] = "{0}を初期値に戻す";
                    table["General"] = "一般";
                    table["Open on Startup"] = "起動時に開く";
                    table["Show Warning Banner"] = "警告バナーを表示";
                    table["Show Player Overlay"] = "プレイヤーオーバーレイを表示";
                    table["Colored Player Names"] = "プレイヤー名をカラー表示";
                    table["Reset overlay position (drag it while this menu is open)"] = "オーバーレイ位置をリセット(メニューを開いたままドラッグ)";
                    table["Keybinds"] = "キー設定";
                    table["Press any key..."] = "任意のキーを押してください...";
                    table["Protection Rules"] = "保護ルール";
                    table["Privacy and Rules"] = "プライバシーとルール";
                    table["Privacy"] = "プライバシー";
                    table["Effect:"] = "エフェクト：";
                    table["Color cycle"] = "カラーサイクル";
                    table["Rainbow wave"] = "レインボーウェーブ";
                    table["Effect speed: {0}x"] = "エフェクトの速さ：{0}x";
                    table["Menu top line"] = "メニュー上部のライン";
                    table["top line"] = "上部のライン";
                    table["Launcher"] = "ランチャー";
                    table["Launcher button"] = "ランチャーボタン";
                    table["button"] = "ボタン";
                    table["Config"] = "設定ファイル";
                    table["Config settings"] = "設定ファイルの項目";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "変更はすぐに設定ファイルに保存されます。色はカラーピッカーで編集します。";
                    table["Press a key... (Esc cancels, Backspace clears)"] = "キーを押してください...（Esc でキャンセル、Backspace でクリア）";
                    table["No config entries found."] = "設定項目が見つかりません。";
                    table["List"] = "リスト";
                    table["Slide"] = "スライド";
                    table["Text size"] = "文字サイズ";
                    table["No installed mod matches that name."] = "その名前に一致するインストール済みMODはありません。";
                    table["No known mod matches. Add uses the text you typed."] = "一致する既知のMODはありません。「追加」は入力した文字を使います。";
                    table["{0} more results"] = "ほか {0} 件の結果";
                    table["Recent players ({0})"] = "最近のプレイヤー（{0}）";
                    table["No players from earlier lobbies yet (this game session)."] = "このゲームセッションでは、以前のロビーのプレイヤーはまだいません。";
                    table["Kick blacklisted players"] = "ブラックリストのプレイヤーをキックする";
                    table["Kick players with blacklisted mods"] = "ブラックリストのMODを持つプレイヤーをキックする";
                    table["Player name or Steam ID:"] = "プレイヤー名またはSteam ID：";
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "ロビーにいるプレイヤーを名前で選ぶか、ここにいない人はSteam IDを貼り付けてブロックします。名前はそのプレイヤーがロビーにいる間だけ使えます。ブロックはアカウントIDで保存されるため、同じ名前の別の人がキックされることはありません。";
                    table["UI size"] = "UIのサイズ";
                    table["Page background"] = "ページの背景";
                    table["Menu Page background"] = "メニュー ページの背景";
                    table["Buttons"] = "ボタン";
                    table["Menu Lists"] = "メニュー リスト";
                    table["Menu Buttons"] = "メニュー ボタン";
                    table["Main UI"] = "メインUI";
                    table["Triangle"] = "三角形";
                    table["Square"] = "四角形";
                    table["Swatches"] = "スウォッチ";
                    table["Picker"] = "カラーピッカー";
                    table["Lists"] = "リスト";
                    table["color"] = "色";
                    table["Simple"] = "シンプル";
                    table["Detailed"] = "詳細";
                    table["Reset selected"] = "選択を初期化";
                    table["Reset all"] = "すべて初期化";
                    table["Click again"] = "もう一度クリック";
                    table["Search..."] = "検索...";
                    table["No results"] = "結果なし";
                    table["Reset category"] = "カテゴリをリセット";
                    // Filled with 3, the value reads "もう一度押すと 3 件の設定をリセットします". The count moves
                    // into the middle of the sentence.
                    table["Click again to reset {0} setting(s)"] = "もう一度押すと {0} 件の設定をリセットします";
                    table["Steam ID scrambler"] = "Steam ID スクランブル";
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "引き続き本物の ID を受け取る MOD（DLL 名をコンマで区切る）：";
                    table["Save"] = "保存";
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "BepInEx/plugins 内でプレイヤーの Steam id を読み取る MOD には、代わりに偽の番号が渡されます。ゲームと BadScoutWatcher には常に本物の id が渡されます。これは鍵ではありません。MOD は Steam に直接問い合わせることもできます。";
                    table["Custom name"] = "カスタム名";
                    table["Name shown to other players:"] = "他のプレイヤーに表示される名前：";
                    table["Random"] = "ランダム";
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "他のプレイヤーとすべての MOD には、Steam の名前の代わりにこの名前が表示されます。すでに参加中のロビーでもすぐに反映されます。書式タグは削除され、名前は 32 文字で切り詰められます。空にすると自分の名前のままになります。";
                    table["Streamer mode"] = "配信者モード";
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "ロビー監視、警告バナー、プレイヤーリスト、MOD ページには名前の代わりに\"プレイヤー 3\"または\"あなた\"が表示され、ログビューアは非表示になります。ゲーム自体の画面は変わりません。";
                    table["Lobby logs"] = "ロビーログ";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "ロビーログはまだありません。ロビーに参加するとログが作成されます。";
                    table["Lobby:"] = "ロビー：";
                    table["Lobby log"] = "ロビーログ";
                    table["Unity log"] = "Unity ログ";
                    table["BepInEx log"] = "BepInEx ログ";
                    table["Open folder"] = "フォルダを開く";
                    table["Export copy"] = "コピーを書き出す";
                    table["Open shared folder"] = "共有フォルダを開く";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "コピーを書き出すと、上で選んだロビーの整理済みコピーが BSWLobbyLogs/Shared に作成されます。Windows のユーザー名、IP アドレス、アカウント id は削除されますが、プレイヤー名は削除されません。";
                    // Filled with 50, the value reads "最新の 50 行を表示中".
                    table["Showing the last {0} line(s)"] = "最新の {0} 行を表示中";
                    table["Hidden while streamer mode is on."] = "配信者モードがオンの間は非表示です。";
                    table["This log is empty."] = "このログは空です。";
                    table["This log was not written (it can be switched off in the config)."] = "このログは書き込まれませんでした（設定でオフにできます）。";
                    table["Log privacy"] = "ログのプライバシー";
                    table["Remove my Windows user name and IP addresses from logs"] = "ログから自分の Windows ユーザー名と IP アドレスを削除する";
                    table["Keep lobby logs for:"] = "ロビーログの保存期間：";
                    table["Forever"] = "無期限";
                    table["1 day"] = "1 日";
                    table["3 days"] = "3 日";
                    table["7 days"] = "7 日";
                    table["30 days"] = "30 日";
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "数字を選ぶと、古いロビーログがすぐに削除され、ゲームやロビーの開始時にも再度削除されます。この MOD 自身の LobbyLog フォルダとログファイルだけが対象です。";
                    table["Saved: {0}"] = "保存しました：{0}";
                    table["Could not export: {0}"] = "書き出せませんでした：{0}";
                    table["RPC Shield"] = "RPC シールド";
                    table["Anti-Fling Guard"] = "フリング防止ガード";
                    table["Opacity"] = "不透明度";
                    table["Banner background"] = "バナー背景";
                    table["Banner text"] = "バナー文字";
                    table["Overlay background"] = "オーバーレイ背景";
                    table["Overlay text"] = "オーバーレイ文字";
                    table["Menu background"] = "メニュー背景";
                    table["Customize"] = "カスタマイズ";
                    table["Corner Roundness"] = "角の丸み";
                    table["Color Picker: choose what to color"] = "カラーピッカー:色を変える対象を選択";
                    table["Editing: {0}"] = "編集中:{0}";
                    table["Press a key..."] = "キーを押してください...";
                    table["None"] = "なし";
                    table["Clear"] = "クリア";
                    table["Reset"] = "リセット";
                    table["Extra Detectors"] = "追加検出器";
                    table["Enable Extra Detectors"] = "追加検出器を有効にする";
                    table["Enable all"] = "すべて有効";
                    table["Disable all"] = "すべて無効";
                    table["Test banner"] = "バナーをテスト";
                    table["Reset launcher position"] = "ランチャーの位置をリセット";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "ランチャーボックスをドラッグして移動できます。このメニューを閉じている間に表示されます。";
                    table["Show Launcher Button"] = "ランチャーボタンを表示";
                    table["Original checks"] = "オリジナルのチェック";
                    table["Auto-Kick (Host)"] = "自動キック(ホスト)";
                    table["Anti-Item Flooding (Host)"] = "アイテム大量生成防止(ホスト)";
                    table["Refresh"] = "更新";
                    table["● LIVE"] = "● 接続中";
                    table["● OFFLINE"] = "● オフライン";
                    // Filled with 4, 2 and 17, the value reads "プレイヤー 4   フラグ 2   イベント 17",
                    // keeping the three-space gaps.
                    table["Players {0}   Flags {1}   Events {2}"] = "プレイヤー {0}   フラグ {1}   イベント {2}";
                    table["Remote sync: {0}/{1}"] = "リモート同期:{0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "リモートプレイヤーは接続されていません。ローカルの移動・着地チェックが有効です。";
                    table["No players are being tracked yet."] = "まだ追跡中のプレイヤーはいません。";
                    table["Not connected to Photon. Join a lobby to track players."] = "Photon に接続されていません。ロビーに参加するとプレイヤーを追跡できます。";
                    table["If other players are present, wait for their character sync packets."] = "他のプレイヤーがいる場合は、キャラクター同期パケットをお待ちください。";
                    table["[HOST]"] = "[ホスト]";
                    table["[LOCAL]"] = "[ローカル]";
                    table["[TRUSTED]"] = "[信頼済み]";
                    table["Cheating"] = "チート";
                    table["High risk"] = "高リスク";
                    table["Medium risk"] = "中リスク";
                    table["Low risk"] = "低リスク";
                    table["Clean"] = "問題なし";
                    table["Untrust"] = "信頼解除";
                    table["Trust"] = "信頼";
                    table["Unmute"] = "ミュート解除";
                    table["Mute"] = "ミュート";
                    table["Kick"] = "キック";
                    table["Ban"] = "追放";
                    table["Latest: {0}  +{1}  ·  {2}"] = "最新:{0}  +{1}  ·  {2}";
                    table["History ({0})"] = "履歴 ({0})";
                    table["Trusted · suspicion scoring is suppressed."] = "信頼済み · 疑惑スコアは無効です。";
                    table["Local player · movement and landing checks are monitored."] = "ローカルプレイヤー · 移動・着地チェックを監視中。";
                    table["Waiting for remote movement data."] = "リモートの移動データを待機中。";
                    table["No recent movement sync received."] = "最近の移動同期を受信していません。";
                    table["Movement sync active · no detections recorded."] = "移動同期は有効 · 検出は記録されていません。";
                    // Filled with 6, the value reads "…ほか古いイベント 6 件". The ellipsis stays at the
                    // front and the placeholder moves toward the end.
                    table["…and {0} older event(s)"] = "…ほか古いイベント {0} 件";
                    // Filled with "2.0" and "F8", the value reads "v2.0  ·  F8 で非表示".
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} で非表示";
                    table["Lobby Watch"] = "ロビー監視";
                    table["Color & Settings"] = "色と設定";
                    table["Blacklist"] = "ブラックリスト";
                    table["Unblacklist"] = "解除";
                    table["Kick blacklisted players and mods (Host)"] = "ブラックリストのプレイヤーとMODをキック(ホスト)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "プレイヤーを締め出せるのはホストだけです。クライアントでは警告のみ表示されます。";
                    table["Player blacklist ({0})"] = "プレイヤーのブラックリスト ({0})";
                    table["Mod blacklist ({0})"] = "MODのブラックリスト ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "ブラックリストのプレイヤーはまだいません。ロビー監視でプレイヤーの「ブラックリスト」ボタンを使ってください。";
                    table["Remove"] = "削除";
                    table["No blacklisted mods yet."] = "ブラックリストのMODはまだありません。";
                    table["Mod name:"] = "MOD名:";
                    table["Add"] = "追加";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "ブラックリストのMODを持つプレイヤーは、持っている間キックされます。外せば再び参加できます。名前は、それを含むすべてのMODに一致します。";
                    table["Reset overlay position"] = "オーバーレイ位置をリセット";
                    table["Drag the overlay while this menu is open to move it."] = "メニューを開いたままオーバーレイをドラッグして移動します。";
                    table["Text size: {0}%"] = "文字サイズ:{0}%";
                    table["Language"] = "言語";
                    table["Translations are machine-written; flag text and logs stay English."] = "翻訳は機械翻訳です。フラグ文言とログは英語のままです。";
                    table["Menu"] = "メニュー";
                    table["Banner"] = "バナー";
                    table["Overlay"] = "オーバーレイ";
                    table["Banner title"] = "バナータイトル";
                    table["Banner detail"] = "バナー詳細";
                    table["Banner accent bar"] = "バナーのアクセントバー";
                    table["Overlay names"] = "オーバーレイの名前";
                    table["Overlay accent line"] = "オーバーレイのアクセントライン";
                    table["background"] = "背景";
                    table["title"] = "タイトル";
                    table["detail"] = "詳細";
                    table["accent bar"] = "アクセントバー";
                    table["names"] = "名前";
                    table["accent line"] = "アクセントライン";
                    table["Proof"] = "証拠";
                    table["Strong"] = "強";
                    table["Medium"] = "中";
                    table["Weak"] = "弱";
                    // Capital-F "Item Flood"; the lowercase-f key further down is separate.
                    table["Item Flood"] = "アイテム大量生成";
                    table["Airborne"] = "空中";
                    table["Velocity"] = "速度";
                    table["Teleport (original)"] = "テレポート(オリジナル)";
                    table["Landing / Fall"] = "着地 / 落下";
                    table["Puppeteer"] = "人形遣い";
                    table["Force spam"] = "強制スパム";
                    table["Foreign revive"] = "他者の蘇生";
                    table["Self-warp"] = "自己ワープ";
                    table["Item from nothing"] = "無からのアイテム";
                    table["Flight"] = "飛行";
                    table["Noclip"] = "ノークリップ";
                    table["Endless stamina"] = "無限スタミナ";
                    table["Teleport"] = "テレポート";
                    table["No hunger"] = "空腹なし";
                    table["Speed"] = "スピード";
                    table["Impossible landing"] = "ありえない着地";
                    table["Replayed clip"] = "再生されたクリップ";
                    table["Earrape"] = "爆音";
                    table["Not speech"] = "音声ではない";
                    table["Nonstop audio"] = "途切れない音声";
                    table["Kick without being host"] = "ホストでないキック";
                    table["Timer change without being host"] = "ホストでないタイマー変更";
                    table["Immune to cold/heat"] = "寒さ/暑さ無効";
                    table["Super jump"] = "スーパージャンプ";
                    table["Spawn request to host"] = "ホストへのスポーン要求";
                    table["Impossible item"] = "ありえないアイテム";
                    table["Out-of-biome item"] = "バイオーム外のアイテム";
                    table["Unnatural item"] = "不自然なアイテム";
                    table["Item flood"] = "アイテム大量生成";
                    table["Forced mute"] = "強制ミュート";
                    table["Forced run end"] = "強制ラン終了";
                    table["Fling"] = "フリング";
                    table["Ignored a kick"] = "キックを無視";
                    table["Impossible push"] = "ありえない押し出し";
                    table["Walking on air"] = "空中歩行";
                    table["Defying gravity"] = "重力無視";
                    // Ends the Japanese section.
                    break;
                // Korean. Only the exact string "ko" reaches this block; the country code "kr" is
                // not matched.
                case "ko":
                    table["Mods"] = "모드";
                    // Filled with 12, the value reads "12개 설치됨 (BepInEx의 정확한 목록)". The counter
                    // suffix is joined directly to the placeholder with no space.
                    table["{0} installed (exact list from BepInEx)"] = "{0}개 설치됨 (BepInEx의 정확한 목록)";
                    table["{0} mod(s), shared by their BadScoutWatcher"] = "모드 {0}개 (상대방의 BadScoutWatcher가 공유)";
                    table["{0} identified, {1} unidentified signal(s)"] = "{0}개 식별됨, 식별 불가 신호 {1}개";
                    table["The plugin list has not been read yet."] = "플러그인 목록을 아직 읽지 않았습니다.";
                    table["No mod signals seen from this player yet."] = "이 플레이어의 모드 신호가 아직 감지되지 않았습니다.";
                    table["+ {0} more (their list was too long to share in full)"] = "그 외 {0}개 (목록이 너무 길어 전부 공유되지 않음)";
                    table["Not in their shared list (but seen sending data)"] = "공유 목록에 없음 (하지만 데이터 전송이 감지됨)";
                    table["Unidentified signals"] = "식별되지 않은 신호";
                    table["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "공유 목록은 플레이어 본인의 모드가 보고한 내용입니다. 수정할 수 있으므로 자진 신고로만 취급하세요.";
                    table["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "네트워크 데이터를 보내는 모드만 볼 수 있습니다. 정확한 목록은 해당 플레이어에게 BadScoutWatcher 사용을 요청하세요.";
                    table["Unknown Scout"] = "알 수 없는 스카우트";
                    table["No other players"] = "다른 플레이어 없음";
                    table["HOST"] = "호스트";
                    table["TRUSTED"] = "신뢰함";
                    // Filled with 4, the value reads "+4명 더". This language keeps the plus sign,
                    // unlike the Chinese and Japanese values.
                    table["+{0} more"] = "+{0}명 더";
                    table["Coloring / saturation: {0}"] = "채색 / 채도: {0}";
                    table["Black / white: {0}"] = "검정 / 흰색: {0}";
                    // The short label is spelled out in Hangul, followed by an ASCII colon.
                    table["Hex:"] = "헥스:";
                    table["Apply"] = "적용";
                    table["Enter a 6-digit RGB hex code, such as #B51A68."] = "6자리 RGB 헥스 코드를 입력하세요. 예: #B51A68.";
                    table["Reset {0} to default"] = "{0} 기본값으로 되돌리기";
                    table["General"] = "일반";
                    table["Open on Startup"] = "시작 시 열기";
                    table["Show Warning Banner"] = "경고 배너 표시";
                    table["Show Player Overlay"] = "플레이어 오버레이 표시";
                    table["Colored Player Names"] = "플레이어 이름 색상";
                    table["Reset overlay position (drag it while this menu is open)"] = "오버레이 위치 초기화 (메뉴가 열린 상태에서 드래그)";
                    table["Keybinds"] = "단축키";
                    table["Press any key..."] = "아무 키나 누르세요...";
                    table["Protection Rules"] = "보호 규칙";
                    table["Privacy and Rules"] = "개인정보 및 규칙";
                    table["Privacy"] = "개인정보";
                    table["Effect:"] = "효과:";
                    table["Color cycle"] = "색상 순환";
                    table["Rainbow wave"] = "무지개 물결";
                    table["Effect speed: {0}x"] = "효과 속도: {0}x";
                    table["Menu top line"] = "메뉴 상단 선";
                    table["top line"] = "상단 선";
                    table["Launcher"] = "런처";
                    table["Launcher button"] = "런처 버튼";
                    table["button"] = "버튼";
                    table["Config"] = "설정 파일";
                    table["Config settings"] = "설정 파일 항목";
                    table["Every change is saved to the config file right away. Colors are edited in the Color Picker."] = "변경 사항은 즉시 설정 파일에 저장됩니다. 색상은 색상 선택기에서 편집합니다.";
                    table["Press a key... (Esc cancels, Backspace clears)"] = "키를 누르세요...(Esc 취소, Backspace 지우기)";
                    table["No config entries found."] = "설정 항목을 찾을 수 없습니다.";
                    table["List"] = "목록";
                    table["Slide"] = "슬라이드";
                    table["Text size"] = "글자 크기";
                    table["No installed mod matches that name."] = "해당 이름과 일치하는 설치된 모드가 없습니다.";
                    table["No known mod matches. Add uses the text you typed."] = "일치하는 알려진 모드가 없습니다. 추가는 입력한 텍스트를 사용합니다.";
                    table["{0} more results"] = "결과 {0}개 더";
                    table["Recent players ({0})"] = "최근 플레이어 ({0})";
                    table["No players from earlier lobbies yet (this game session)."] = "이번 게임 세션에서는 이전 로비의 플레이어가 아직 없습니다.";
                    table["Kick blacklisted players"] = "블랙리스트 플레이어 추방";
                    table["Kick players with blacklisted mods"] = "블랙리스트 모드를 가진 플레이어 추방";
                    table["Player name or Steam ID:"] = "플레이어 이름 또는 Steam ID:";
                    table["Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."] = "로비에 있는 플레이어를 이름으로 고르거나, 여기 없는 사람은 Steam ID를 붙여넣어 차단하세요. 이름은 그 플레이어가 로비에 있는 동안만 작동합니다. 차단은 계정 ID로 저장되므로 같은 이름의 다른 사람이 추방되는 일은 없습니다.";
                    table["UI size"] = "UI 크기";
                    table["Page background"] = "페이지 배경";
                    table["Menu Page background"] = "메뉴 페이지 배경";
                    table["Buttons"] = "버튼";
                    table["Menu Lists"] = "메뉴 목록";
                    table["Menu Buttons"] = "메뉴 버튼";
                    table["Main UI"] = "메인 UI";
                    table["Triangle"] = "삼각형";
                    table["Square"] = "사각형";
                    table["Swatches"] = "색상표";
                    table["Picker"] = "색상 선택기";
                    table["Lists"] = "목록";
                    table["color"] = "색상";
                    table["Simple"] = "간단";
                    table["Detailed"] = "자세히";
                    table["Reset selected"] = "선택 항목 초기화";
                    table["Reset all"] = "모두 초기화";
                    table["Click again"] = "다시 클릭";
                    table["Search..."] = "검색...";
                    table["No results"] = "결과 없음";
                    table["Reset category"] = "카테고리 초기화";
                    // Filled with 3, the value reads "한 번 더 누르면 설정 3개를 초기화합니다". The placeholder
                    // moves to the middle of the sentence.
                    table["Click again to reset {0} setting(s)"] = "한 번 더 누르면 설정 {0}개를 초기화합니다";
                    table["Steam ID scrambler"] = "Steam ID 스크램블러";
                    table["Mods that still get the real id (DLL names, separated by commas):"] = "계속 실제 id를 받는 모드(DLL 이름, 쉼표로 구분):";
                    table["Save"] = "저장";
                    table["Mods in BepInEx/plugins that read a player's Steam id get a fake number instead. The game and BadScoutWatcher always get the real id. It is not a lock: a mod can still ask Steam directly."] = "BepInEx/plugins의 모드가 플레이어의 Steam id를 읽으면 대신 가짜 번호를 받습니다. 게임과 BadScoutWatcher는 항상 실제 id를 받습니다. 잠금 장치는 아닙니다. 모드는 여전히 Steam에 직접 물어볼 수 있습니다.";
                    table["Custom name"] = "사용자 지정 이름";
                    table["Name shown to other players:"] = "다른 플레이어에게 표시되는 이름:";
                    table["Random"] = "무작위";
                    table["Other players and every mod see this name instead of your Steam name, also right away in a lobby you are already in. Formatting tags are removed and the name is cut at 32 characters. Leave it empty to keep your own name."] = "다른 플레이어와 모든 모드에는 Steam 이름 대신 이 이름이 보입니다. 이미 들어가 있는 로비에서도 바로 적용됩니다. 서식 태그는 제거되고 이름은 32자로 잘립니다. 비워 두면 내 이름이 유지됩니다.";
                    table["Streamer mode"] = "스트리머 모드";
                    table["Lobby Watch, the warning banner, the player list and the mods page show \"Player 3\" or \"You\" instead of names, and the log viewer is hidden. The game's own screens do not change."] = "로비 감시, 경고 배너, 플레이어 목록, 모드 페이지에 이름 대신 \"플레이어 3\" 또는 \"나\"가 표시되고 로그 뷰어는 숨겨집니다. 게임 자체 화면은 바뀌지 않습니다.";
                    table["Lobby logs"] = "로비 로그";
                    table["No lobby logs yet. A log is created when you join a lobby."] = "아직 로비 로그가 없습니다. 로비에 참가하면 로그가 만들어집니다.";
                    table["Lobby:"] = "로비:";
                    table["Lobby log"] = "로비 로그";
                    table["Unity log"] = "Unity 로그";
                    table["BepInEx log"] = "BepInEx 로그";
                    table["Open folder"] = "폴더 열기";
                    table["Export copy"] = "사본 내보내기";
                    table["Open shared folder"] = "공유 폴더 열기";
                    table["Export copy makes a cleaned copy of the lobby chosen above in BSWLobbyLogs/Shared: your Windows user name, IP addresses and account ids are removed, player names are not."] = "사본 내보내기는 위에서 선택한 로비의 정리된 사본을 BSWLobbyLogs/Shared에 만듭니다. Windows 사용자 이름, IP 주소, 계정 id는 제거되지만 플레이어 이름은 제거되지 않습니다.";
                    // Filled with 50, the value reads "마지막 50줄 표시 중".
                    table["Showing the last {0} line(s)"] = "마지막 {0}줄 표시 중";
                    table["Hidden while streamer mode is on."] = "스트리머 모드가 켜져 있는 동안 숨겨집니다.";
                    table["This log is empty."] = "이 로그는 비어 있습니다.";
                    table["This log was not written (it can be switched off in the config)."] = "이 로그는 기록되지 않았습니다(설정에서 끌 수 있습니다).";
                    table["Log privacy"] = "로그 개인정보";
                    table["Remove my Windows user name and IP addresses from logs"] = "로그에서 내 Windows 사용자 이름과 IP 주소 제거";
                    table["Keep lobby logs for:"] = "로비 로그 보관 기간:";
                    table["Forever"] = "영구";
                    table["1 day"] = "1일";
                    table["3 days"] = "3일";
                    table["7 days"] = "7일";
                    table["30 days"] = "30일";
                    table["Choosing a number deletes older lobby logs right away, and again whenever the game or a lobby starts. Only this mod's own LobbyLog folders and log files are touched."] = "숫자를 선택하면 오래된 로비 로그가 바로 삭제되며, 게임이나 로비가 시작될 때마다 다시 삭제됩니다. 이 모드 자체의 LobbyLog 폴더와 로그 파일만 건드립니다.";
                    table["Saved: {0}"] = "저장됨: {0}";
                    table["Could not export: {0}"] = "내보낼 수 없음: {0}";
                    table["RPC Shield"] = "RPC 방어막";
                    table["Anti-Fling Guard"] = "날려보내기 방지";
                    table["Opacity"] = "불투명도";
                    table["Banner background"] = "배너 배경";
                    table["Banner text"] = "배너 글자";
                    table["Overlay background"] = "오버레이 배경";
                    table["Overlay text"] = "오버레이 글자";
                    table["Menu background"] = "메뉴 배경";
                    table["Customize"] = "사용자 지정";
                    table["Corner Roundness"] = "모서리 둥글기";
                    table["Color Picker: choose what to color"] = "색상 선택기: 색을 바꿀 대상 선택";
                    table["Editing: {0}"] = "편집 중: {0}";
                    table["Press a key..."] = "키를 누르세요...";
                    table["None"] = "없음";
                    table["Clear"] = "지우기";
                    table["Reset"] = "초기화";
                    table["Extra Detectors"] = "추가 감지기";
                    table["Enable Extra Detectors"] = "추가 감지기 사용";
                    table["Enable all"] = "모두 켜기";
                    table["Disable all"] = "모두 끄기";
                    table["Test banner"] = "배너 테스트";
                    table["Reset launcher position"] = "실행 버튼 위치 초기화";
                    table["Drag the launcher box to move it; it is shown while this menu is closed."] = "실행 버튼 상자를 드래그해 이동하세요. 이 메뉴가 닫혀 있을 때 표시됩니다.";
                    table["Show Launcher Button"] = "실행 버튼 표시";
                    table["Original checks"] = "기본 검사";
                    table["Auto-Kick (Host)"] = "자동 강퇴 (호스트)";
                    table["Anti-Item Flooding (Host)"] = "아이템 도배 방지 (호스트)";
                    table["Refresh"] = "새로고침";
                    table["● LIVE"] = "● 연결됨";
                    table["● OFFLINE"] = "● 오프라인";
                    // Filled with 4, 2 and 17, the value reads "플레이어 4   플래그 2   이벤트 17", keeping
                    // the three-space gaps.
                    table["Players {0}   Flags {1}   Events {2}"] = "플레이어 {0}   플래그 {1}   이벤트 {2}";
                    table["Remote sync: {0}/{1}"] = "원격 동기화: {0}/{1}";
                    table["No remote players connected; local movement and landing checks are active."] = "연결된 원격 플레이어가 없습니다. 로컬 이동 및 착지 검사가 활성화되어 있습니다.";
                    table["No players are being tracked yet."] = "아직 추적 중인 플레이어가 없습니다.";
                    table["Not connected to Photon. Join a lobby to track players."] = "Photon에 연결되지 않았습니다. 로비에 참가하면 플레이어를 추적합니다.";
                    table["If other players are present, wait for their character sync packets."] = "다른 플레이어가 있다면 캐릭터 동기화 패킷을 기다리세요.";
                    table["[HOST]"] = "[호스트]";
                    table["[LOCAL]"] = "[로컬]";
                    table["[TRUSTED]"] = "[신뢰함]";
                    table["Cheating"] = "치팅";
                    table["High risk"] = "높은 위험";
                    table["Medium risk"] = "중간 위험";
                    table["Low risk"] = "낮은 위험";
                    table["Clean"] = "정상";
                    table["Untrust"] = "신뢰 해제";
                    table["Trust"] = "신뢰";
                    table["Unmute"] = "음소거 해제";
                    table["Mute"] = "음소거";
                    table["Kick"] = "강퇴";
                    table["Ban"] = "밴";
                    table["Latest: {0}  +{1}  ·  {2}"] = "최근: {0}  +{1}  ·  {2}";
                    table["History ({0})"] = "기록 ({0})";
                    table["Trusted · suspicion scoring is suppressed."] = "신뢰함 · 의심 점수가 적용되지 않습니다.";
                    table["Local player · movement and landing checks are monitored."] = "로컬 플레이어 · 이동 및 착지 검사를 감시 중입니다.";
                    table["Waiting for remote movement data."] = "원격 이동 데이터를 기다리는 중입니다.";
                    table["No recent movement sync received."] = "최근 이동 동기화를 받지 못했습니다.";
                    table["Movement sync active · no detections recorded."] = "이동 동기화 정상 · 기록된 감지 없음.";
                    // Filled with 6, the value reads "…이전 이벤트 6개 더". The single ellipsis stays at
                    // the front, as in the key.
                    table["…and {0} older event(s)"] = "…이전 이벤트 {0}개 더";
                    // Filled with "2.0" and "F8", the value reads "v2.0  ·  F8 키로 숨기기".
                    table["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} 키로 숨기기";
                    table["Lobby Watch"] = "로비 감시";
                    table["Color & Settings"] = "색상 및 설정";
                    table["Blacklist"] = "블랙리스트";
                    table["Unblacklist"] = "해제";
                    table["Kick blacklisted players and mods (Host)"] = "블랙리스트 플레이어/모드 강퇴 (호스트)";
                    table["Only the room host can keep players out; as a client you only get a warning."] = "방장만 플레이어를 막을 수 있으며, 클라이언트는 경고만 받습니다.";
                    table["Player blacklist ({0})"] = "플레이어 블랙리스트 ({0})";
                    table["Mod blacklist ({0})"] = "모드 블랙리스트 ({0})";
                    table["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "블랙리스트에 플레이어가 없습니다. 로비 감시에서 플레이어의 블랙리스트 버튼을 사용하세요.";
                    table["Remove"] = "삭제";
                    table["No blacklisted mods yet."] = "블랙리스트에 모드가 없습니다.";
                    table["Mod name:"] = "모드 이름:";
                    table["Add"] = "추가";
                    table["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "블랙리스트 모드를 가진 플레이어는 해당 모드가 있는 동안 강퇴됩니다. 모드를 제거하면 다시 참가할 수 있습니다. 이름은 그것을 포함하는 모든 모드와 일치합니다.";
                    table["Reset overlay position"] = "오버레이 위치 초기화";
                    table["Drag the overlay while this menu is open to move it."] = "메뉴가 열린 상태에서 오버레이를 드래그해 옮기세요.";
                    table["Text size: {0}%"] = "글자 크기: {0}%";
                    table["Language"] = "언어";
                    table["Translations are machine-written; flag text and logs stay English."] = "번역은 기계 번역이며 플래그 문구와 로그는 영어로 유지됩니다.";
                    table["Menu"] = "메뉴";
                    table["Banner"] = "배너";
                    table["Overlay"] = "오버레이";
                    table["Banner title"] = "배너 제목";
                    table["Banner detail"] = "배너 상세";
                    table["Banner accent bar"] = "배너 강조 막대";
                    table["Overlay names"] = "오버레이 이름";
                    table["Overlay accent line"] = "오버레이 강조선";
                    table["background"] = "배경";
                    table["title"] = "제목";
                    table["detail"] = "상세";
                    table["accent bar"] = "강조 막대";
                    table["names"] = "이름";
                    table["accent line"] = "강조선";
                    table["Proof"] = "증거";
                    table["Strong"] = "강함";
                    table["Medium"] = "보통";
                    table["Weak"] = "약함";
                    // Capital-F "Item Flood"; the lowercase-f key further down is separate.
                    table["Item Flood"] = "아이템 도배";
                    table["Airborne"] = "공중";
                    table["Velocity"] = "속도";
                    table["Teleport (original)"] = "텔레포트 (기본)";
                    table["Landing / Fall"] = "착지 / 낙하";
                    table["Puppeteer"] = "조종자";
                    table["Force spam"] = "강제 스팸";
                    table["Foreign revive"] = "타인 부활";
                    table["Self-warp"] = "자가 워프";
                    table["Item from nothing"] = "무에서 생긴 아이템";
                    table["Flight"] = "비행";
                    table["Noclip"] = "노클립";
                    table["Endless stamina"] = "무한 스태미나";
                    table["Teleport"] = "텔레포트";
                    table["No hunger"] = "배고픔 없음";
                    table["Speed"] = "속도";
                    table["Impossible landing"] = "불가능한 착지";
                    table["Replayed clip"] = "재생된 클립";
                    table["Earrape"] = "귀 테러";
                    table["Not speech"] = "음성 아님";
                    table["Nonstop audio"] = "끊김 없는 오디오";
                    table["Kick without being host"] = "호스트 아닌 강퇴";
                    table["Timer change without being host"] = "호스트 아닌 타이머 변경";
                    table["Immune to cold/heat"] = "추위/더위 면역";
                    table["Super jump"] = "슈퍼 점프";
                    table["Spawn request to host"] = "호스트에 소환 요청";
                    table["Impossible item"] = "불가능한 아이템";
                    table["Out-of-biome item"] = "바이옴 밖 아이템";
                    table["Unnatural item"] = "부자연스러운 아이템";
                    table["Item flood"] = "아이템 도배";
                    table["Forced mute"] = "강제 음소거";
                    table["Forced run end"] = "강제 런 종료";
                    table["Fling"] = "날려보내기";
                    table["Ignored a kick"] = "강퇴 무시";
                    table["Impossible push"] = "불가능한 밀치기";
                    table["Walking on air"] = "공중 걷기";
                    table["Defying gravity"] = "중력 무시";
                    // The last case still needs its break, because C# also forbids falling out of
                    // the final section of a switch. Control goes from here to the return.
                    break;
            }

            // Only one case ever runs for a given code, so the returned table holds either exactly
            // the 249 entries of that language or nothing. It never mixes languages. No English
            // fallback is added here; a missed key is simply absent from the dictionary.
            return table;
        }
    }
}
