/*
 * Maps a short language code to a table of built-in translations for the plugin's interface text.
 * The single static method switches on the code, fills a new dictionary whose keys are the English
 * strings and whose values are the translated strings, and returns it. It reads and writes no
 * fields and touches no Photon, BepInEx or Unity state, so nothing has to run before it, and two
 * calls give two independent tables. A code that matches no case, "en" or null included, yields an
 * empty dictionary rather than an error.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        // Built-in translations, keyed by the English strings. Formatting placeholders ({0}, {1}, ...)
        // match the English text.
        private static Dictionary<string, string> LoadLanguageTable(string code)
        {
            // Each call allocates a fresh dictionary, so no table is shared between calls, and
            // whoever receives one can add or replace entries without affecting later calls. The
            // default string comparer is ordinal and case-sensitive. A lookup must reproduce the
            // English key exactly or it finds nothing: capitalisation, the "●" bullet, the single
            // "…" character, the "·" middle dots and the runs of two or three spaces all count.
            var t = new Dictionary<string, string>();
            // String switch cases compare exactly, so only the ten lower-case two-letter codes
            // below select a table. For example "ES", "pt-BR" and "zh-CN" match no case, and a
            // null code also matches none without throwing. There is no default branch, so every
            // such input goes straight to the return with the empty dictionary created above.
            switch (code)
            {
                // Spanish, ISO 639-1 code "es". A key added to one case appears only in that
                // language's table. The other cases have no entry for it until an assignment is
                // written into each of them.
                case "es":
                    // Identity entries such as "Mods" → "Mods" still store the key, so a lookup in
                    // this table finds a value that happens to equal the English text. Deleting
                    // such a line would leave the key absent rather than unchanged, which a lookup
                    // can tell apart.
                    t["Mods"] = "Mods";
                    // Worked example: substituting 12 for {0} in the value gives "12 instalados
                    // (lista exacta de BepInEx)". The placeholder index is kept, and the name
                    // BepInEx stays untranslated inside the value.
                    t["{0} installed (exact list from BepInEx)"] = "{0} instalados (lista exacta de BepInEx)";
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "{0} mod(s), compartidos por su BadScoutWatcher";
                    // With two placeholders, the value keeps {0} for the identified count and {1}
                    // for the unidentified one. Substituting 3 and 2 gives "3 identificados, 2
                    // señal(es) sin identificar". Languages further down reorder words around the
                    // placeholders but keep the same indices.
                    t["{0} identified, {1} unidentified signal(s)"] = "{0} identificados, {1} señal(es) sin identificar";
                    t["The plugin list has not been read yet."] = "La lista de plugins aún no se ha leído.";
                    t["No mod signals seen from this player yet."] = "Aún no se han visto señales de mods de este jugador.";
                    // Note the space after the plus sign. This key, "+ {0} more (...)", differs
                    // from the compact "+{0} more" key a few lines down, and each needs its own
                    // translation.
                    t["+ {0} more (their list was too long to share in full)"] = "+ {0} más (su lista era demasiado larga para compartirla completa)";
                    t["Not in their shared list (but seen sending data)"] = "No está en su lista compartida (pero se vio enviando datos)";
                    t["Unidentified signals"] = "Señales sin identificar";
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Una lista compartida es lo que informa el mod del propio jugador. Puede editarse, así que tómala como una declaración.";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Solo se ven los mods que envían datos de red. Pide al jugador que use BadScoutWatcher para obtener una lista exacta.";
                    // Several assignments share one line. Every key on it is different, so their
                    // order has no effect. The indexer replaces any earlier value for the same key
                    // instead of throwing an ArgumentException as Dictionary.Add would, so a key
                    // repeated later in the same case silently overrides the first value.
                    t["Unknown Scout"] = "Explorador desconocido"; t["No other players"] = "No hay otros jugadores"; t["HOST"] = "HOST";
                    // "TRUSTED", the bracketed "[TRUSTED]" and "Trust" are three separate keys. In
                    // Spanish the first two become "DE CONFIANZA" and "[DE CONFIANZA]", so the
                    // brackets are part of both the key and the value.
                    t["TRUSTED"] = "DE CONFIANZA"; t["+{0} more"] = "+{0} más";
                    t["Coloring / saturation: {0}"] = "Coloración / saturación: {0}"; t["Black / white: {0}"] = "Negro / blanco: {0}";
                    t["Hex:"] = "Hex:"; t["Apply"] = "Aplicar";
                    // The sample code #B51A68 is left unchanged in the value for every one of the
                    // ten languages. Only the sentence around it is translated, so the example the
                    // user reads is the same in every language.
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "Introduce un código hex RGB de 6 dígitos, como #B51A68.";
                    // The Spanish value keeps the placeholder in the middle. The German case below
                    // moves it to the front ("{0} auf Standard zurücksetzen") and the Japanese
                    // case places it before a particle ("{0}を初期値に戻す"). Only the index must survive
                    // translation, not its position.
                    t["Reset {0} to default"] = "Restablecer {0} al valor predeterminado";
                    t["General"] = "General"; t["Open on Startup"] = "Abrir al iniciar";
                    t["Show Warning Banner"] = "Mostrar banner de advertencia";
                    t["Show Player Overlay"] = "Mostrar superposición de jugadores";
                    t["Colored Player Names"] = "Nombres de jugadores en color";
                    // This long label, with its parenthetical hint, and the short "Reset overlay
                    // position" further down are distinct keys. Rewording either English label
                    // requires changing that key in all ten cases, or lookups for the new wording
                    // find nothing.
                    t["Reset overlay position (drag it while this menu is open)"] = "Restablecer posición de la superposición (arrástrala con este menú abierto)";
                    t["Keybinds"] = "Atajos de teclado";
                    // "Press any key..." here and "Press a key..." further down end in three ASCII
                    // dots and are distinct keys. In Spanish both map to the same value, "Pulsa
                    // una tecla...".
                    t["Toggle Menu Key:"] = "Tecla del menú:"; t["Press any key..."] = "Pulsa una tecla...";
                    t["Banner key:"] = "Tecla del banner:"; t["Overlay key:"] = "Tecla de superposición:";
                    t["Protection Rules"] = "Reglas de protección"; t["RPC Shield"] = "Escudo RPC";
                    t["Anti-Fling Guard"] = "Protección anti-lanzamiento";
                    t["Opacity"] = "Opacidad"; t["Banner background"] = "Fondo del banner";
                    t["Banner text"] = "Texto del banner"; t["Overlay background"] = "Fondo de la superposición";
                    t["Overlay text"] = "Texto de la superposición"; t["Menu background"] = "Fondo del menú";
                    t["Box / bubble"] = "Cuadro / burbuja";
                    // The "px" unit after {0} is kept in the value, so substituting 8 yields
                    // "Redondez de esquinas: 8 px".
                    t["Customize"] = "Personalizar"; t["Corner Roundness: {0} px"] = "Redondez de esquinas: {0} px";
                    t["Color Picker: choose what to color"] = "Selector de color: elige qué colorear";
                    t["Editing: {0}"] = "Editando: {0}"; t["Press a key..."] = "Pulsa una tecla...";
                    t["None"] = "Ninguna"; t["Clear"] = "Borrar"; t["Reset"] = "Restablecer";
                    t["Extra Detectors"] = "Detectores extra";
                    t["Enable Extra Detectors"] = "Activar detectores extra";
                    t["Enable all"] = "Activar todos"; t["Disable all"] = "Desactivar todos";
                    t["Test banner"] = "Probar banner";
                    t["Reset launcher position"] = "Restablecer posición del lanzador";
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "Arrastra el cuadro del lanzador para moverlo; se muestra con este menú cerrado.";
                    t["Show Launcher Button"] = "Mostrar botón lanzador"; t["Launcher key:"] = "Tecla del lanzador:";
                    t["Original checks"] = "Comprobaciones originales";
                    t["Auto-Kick (Host)"] = "Expulsión automática (anfitrión)";
                    t["Anti-Item Flooding (Host)"] = "Anti-inundación de objetos (anfitrión)";
                    // The bullet and the space after it are part of both key and value. A lookup
                    // of plain "LIVE" or "OFFLINE" finds nothing in this table.
                    t["Refresh"] = "Actualizar"; t["● LIVE"] = "● EN VIVO"; t["● OFFLINE"] = "● SIN CONEXIÓN";
                    // The three-space gaps between counters are copied into the value.
                    // Substituting 4, 1 and 37 for {0}, {1} and {2} gives "Jugadores 4   Alertas 1
                    // Eventos 37", spaced like the English.
                    t["Players {0}   Flags {1}   Events {2}"] = "Jugadores {0}   Alertas {1}   Eventos {2}";
                    t["Remote sync: {0}/{1}"] = "Sincronización remota: {0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "No hay jugadores remotos conectados; las comprobaciones locales de movimiento y aterrizaje están activas.";
                    t["No players are being tracked yet."] = "Aún no se rastrea a ningún jugador.";
                    t["Not connected to Photon. Join a lobby to track players."] = "No conectado a Photon. Únete a una sala para rastrear jugadores.";
                    t["If other players are present, wait for their character sync packets."] = "Si hay otros jugadores, espera sus paquetes de sincronización de personaje.";
                    // Each key is translated on its own. Here "[HOST]" becomes "[ANFITRIÓN]",
                    // while the bare "HOST" key earlier in this case stays "HOST", so the
                    // bracketed and unbracketed forms do not have to read alike.
                    t["[HOST]"] = "[ANFITRIÓN]"; t["[LOCAL]"] = "[LOCAL]"; t["[TRUSTED]"] = "[DE CONFIANZA]";
                    // The five status phrases on these two lines are stored whole. "Medium risk"
                    // is unrelated to the plain "Medium" key in the later block, which has its own
                    // entry and value.
                    t["Cheating"] = "Haciendo trampa"; t["High risk"] = "Riesgo alto"; t["Medium risk"] = "Riesgo medio";
                    t["Low risk"] = "Riesgo bajo"; t["Clean"] = "Limpio";
                    // Untrust/Trust and Unmute/Mute are four separate entries, so each state of a
                    // two-way toggle has its own translated text rather than a shared word with a
                    // prefix.
                    t["Untrust"] = "Quitar confianza"; t["Trust"] = "Confiar"; t["Unmute"] = "Reactivar"; t["Mute"] = "Silenciar";
                    t["Kick"] = "Expulsar"; t["Ban"] = "Vetar";
                    // The value uses three placeholders in order, with two-space gaps.
                    // Substituting X, 15 and Y yields "Último: X  +15  ·  Y"; the plus sign and
                    // the middle dot stay literal.
                    t["Latest: {0}  +{1}  ·  {2}"] = "Último: {0}  +{1}  ·  {2}"; t["History ({0})"] = "Historial ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "De confianza · la puntuación de sospecha está desactivada.";
                    t["Local player · movement and landing checks are monitored."] = "Jugador local · se vigilan las comprobaciones de movimiento y aterrizaje.";
                    t["Waiting for remote movement data."] = "Esperando datos de movimiento remoto.";
                    t["No recent movement sync received."] = "No se recibió sincronización de movimiento reciente.";
                    t["Movement sync active · no detections recorded."] = "Sincronización de movimiento activa · sin detecciones registradas.";
                    // The leading "…" is the single Unicode ellipsis character, unlike the three
                    // ASCII dots in "Press any key...". Typing three dots in its place would
                    // create a different key that no lookup of the original text matches.
                    t["…and {0} older event(s)"] = "…y {0} evento(s) más antiguo(s)";
                    // {0} and {1} keep their order in Spanish. Substituting "1.0" and "F1" gives
                    // "v1.0  ·  F1 para ocultar". The Turkish case later moves {1} to the very
                    // end.
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} para ocultar";
                    t["Lobby Watch"] = "Vigilancia de sala"; t["Color & Settings"] = "Color y ajustes";
                    t["Blacklist"] = "Lista negra"; t["Unblacklist"] = "Quitar de la lista";
                    t["Kick blacklisted players and mods (Host)"] = "Expulsar jugadores y mods de la lista negra (anfitrión)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "Solo el anfitrión puede impedir la entrada de jugadores; como cliente solo recibes un aviso.";
                    // The count stays in parentheses after the translated list name. Substituting
                    // 5 gives "Jugadores en lista negra (5)"; the mod-list entry on the same line
                    // works the same way.
                    t["Player blacklist ({0})"] = "Jugadores en lista negra ({0})"; t["Mod blacklist ({0})"] = "Mods en lista negra ({0})";
                    // The value names the button "Lista negra" and the tab "Vigilancia de sala",
                    // the same texts given to the "Blacklist" and "Lobby Watch" keys a few lines
                    // up. Changing either of those translations means editing this sentence to
                    // match.
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Aún no hay jugadores en la lista negra. Usa el botón Lista negra de un jugador en Vigilancia de sala.";
                    t["Remove"] = "Quitar"; t["No blacklisted mods yet."] = "Aún no hay mods en la lista negra.";
                    t["Mod name:"] = "Nombre del mod:"; t["Add"] = "Añadir";
                    // A whole English paragraph serves as the key. Any change to its wording or
                    // punctuation in the English text leaves all ten translations of the old
                    // sentence unreachable until each key is updated.
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Un jugador con un mod de la lista negra es expulsado mientras lo tenga. Cuando lo quite, podrá volver a entrar. Un nombre coincide con cualquier mod que lo contenga.";
                    t["Menu size: {0}%"] = "Tamaño del menú: {0}%"; t["Reset overlay position"] = "Restablecer superposición";
                    t["Drag the overlay while this menu is open to move it."] = "Arrastra la superposición con este menú abierto para moverla.";
                    // The Spanish values keep the literal percent sign after the placeholder, so
                    // substituting 120 into the text-size entry yields "Tamaño del texto: 120%".
                    // The menu-size entry two lines up behaves the same way.
                    t["Text size: {0}%"] = "Tamaño del texto: {0}%"; t["Language"] = "Idioma"; t["Translations are machine-written; flag text and logs stay English."] = "Las traducciones son automáticas; los avisos y registros siguen en inglés.";
                    t["Menu"] = "Menú"; t["Banner"] = "Banner"; t["Overlay"] = "Superposición";
                    t["Menu boxes / bubbles"] = "Cuadros / burbujas del menú"; t["Banner title"] = "Título del banner";
                    t["Banner detail"] = "Detalle del banner"; t["Banner accent bar"] = "Barra de acento del banner";
                    t["Overlay names"] = "Nombres de la superposición"; t["Overlay accent line"] = "Línea de acento de la superposición";
                    // These lower-case fragments are keys of their own, separate from the
                    // capitalised full labels such as "Banner background" just above. Because
                    // matching is case-sensitive, "background" and "Background" would be different
                    // keys.
                    t["background"] = "fondo"; t["boxes / bubbles"] = "cuadros / burbujas"; t["title"] = "título"; t["detail"] = "detalle";
                    t["accent bar"] = "barra de acento"; t["names"] = "nombres"; t["accent line"] = "línea de acento";

                    // A second group of short labels begins after the blank line: four strength
                    // words, then names of detections such as "Flight" and "Noclip". "Medium" here
                    // is a distinct key from "Medium risk" in the first group.
                    t["Proof"] = "Prueba"; t["Strong"] = "Fuerte"; t["Medium"] = "Medio"; t["Weak"] = "Débil";
                    // Values need not be unique. "Velocity" here and "Speed" a few lines down both
                    // become "Velocidad", so the two English labels read the same in Spanish.
                    // Portuguese, Russian, Turkish, Arabic, Chinese and Korean merge them the same
                    // way.
                    t["Item Flood"] = "Inundación de objetos"; t["Airborne"] = "En el aire"; t["Velocity"] = "Velocidad";
                    t["Teleport (original)"] = "Teletransporte (original)"; t["Landing / Fall"] = "Aterrizaje / caída";
                    t["Puppeteer"] = "Titiritero"; t["Force spam"] = "Spam forzado"; t["Foreign revive"] = "Reanimación ajena";
                    t["Self-warp"] = "Autoteletransporte"; t["Item from nothing"] = "Objeto de la nada"; t["Flight"] = "Vuelo";
                    // "Noclip" maps to itself here, as it does in Portuguese, French, German,
                    // Russian and Turkish. The Arabic, Chinese, Japanese and Korean cases
                    // translate or transliterate it.
                    t["Noclip"] = "Noclip"; t["Endless stamina"] = "Resistencia infinita"; t["Teleport"] = "Teletransporte";
                    t["No hunger"] = "Sin hambre"; t["Speed"] = "Velocidad"; t["Impossible landing"] = "Aterrizaje imposible";
                    // "Earrape" is kept in English in the Spanish value, as in the Portuguese,
                    // French, German and Turkish cases. The Russian, Arabic, Chinese, Japanese and
                    // Korean cases replace it with a local expression.
                    t["Replayed clip"] = "Clip reproducido"; t["Earrape"] = "Earrape"; t["Not speech"] = "No es voz";
                    t["Nonstop audio"] = "Audio continuo"; t["Kick without being host"] = "Expulsar sin ser anfitrión";
                    t["Timer change without being host"] = "Cambio de temporizador sin ser anfitrión"; t["Immune to cold/heat"] = "Inmune al frío/calor";
                    t["Super jump"] = "Supersalto"; t["Spawn request to host"] = "Petición de aparición al anfitrión"; t["Impossible item"] = "Objeto imposible";
                    t["Out-of-biome item"] = "Objeto fuera de bioma"; t["Unnatural item"] = "Objeto antinatural";
                    // "Item flood" with a lower-case f is a different key from "Item Flood" at the
                    // start of this block, because the comparer is case-sensitive. Both are
                    // present, and both carry the same Spanish value.
                    t["Item flood"] = "Inundación de objetos"; t["Forced mute"] = "Silencio forzado"; t["Forced run end"] = "Fin de partida forzado";
                    t["Fling"] = "Lanzamiento"; t["Ignored a kick"] = "Ignoró una expulsión"; t["Impossible push"] = "Empujón imposible";
                    t["Walking on air"] = "Caminar en el aire"; t["Defying gravity"] = "Desafiar la gravedad";
                    // C# does not allow one case section to fall through into the next. Without
                    // this break the method would not compile, so each language case ends with its
                    // own break before the next label.
                    break;
                // Portuguese, code "pt". The switch ignores regional variants, so this table is
                // selected only when the code is exactly "pt"; a code such as "pt-BR" gets the
                // empty table instead.
                case "pt":
                    t["Mods"] = "Mods";
                    // Substituting 7 for {0} gives "7 instalados (lista exata do BepInEx)". The
                    // placeholder stays at the front, as in the English key.
                    t["{0} installed (exact list from BepInEx)"] = "{0} instalados (lista exata do BepInEx)";
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "{0} mod(s), compartilhados pelo BadScoutWatcher deles";
                    // The noun endings in parentheses, "sinal(is)" and "não identificado(s)",
                    // cover singular and plural in one string. The value itself does not change
                    // with the number put in {1}.
                    t["{0} identified, {1} unidentified signal(s)"] = "{0} identificados, {1} sinal(is) não identificado(s)";
                    t["The plugin list has not been read yet."] = "A lista de plugins ainda não foi lida.";
                    t["No mod signals seen from this player yet."] = "Ainda não foram vistos sinais de mods deste jogador.";
                    // The leading plus and space of the key are kept ("+ {0} a mais").
                    // Substituting 4 gives "+ 4 a mais (a lista era longa demais ...)".
                    t["+ {0} more (their list was too long to share in full)"] = "+ {0} a mais (a lista era longa demais para ser compartilhada por completo)";
                    t["Not in their shared list (but seen sending data)"] = "Não está na lista compartilhada (mas foi visto enviando dados)";
                    t["Unidentified signals"] = "Sinais não identificados";
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Uma lista compartilhada é o que o mod do próprio jogador informa. Ela pode ser editada, então trate-a como uma declaração.";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Só é possível ver mods que enviam dados de rede. Peça ao jogador para usar o BadScoutWatcher para uma lista exata.";
                    // As in Spanish, the bare "HOST" key keeps the English word, while the
                    // bracketed "[HOST]" key further down becomes "[ANFITRIÃO]". The two are
                    // looked up independently.
                    t["Unknown Scout"] = "Escoteiro desconhecido"; t["No other players"] = "Nenhum outro jogador"; t["HOST"] = "HOST";
                    t["TRUSTED"] = "CONFIÁVEL"; t["+{0} more"] = "+{0} mais";
                    t["Coloring / saturation: {0}"] = "Coloração / saturação: {0}"; t["Black / white: {0}"] = "Preto / branco: {0}";
                    t["Hex:"] = "Hex:"; t["Apply"] = "Aplicar";
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "Digite um código hex RGB de 6 dígitos, como #B51A68.";
                    // Portuguese keeps the placeholder in the middle. Substituting a label such as
                    // "Opacidade" reads "Restaurar Opacidade ao padrão".
                    t["Reset {0} to default"] = "Restaurar {0} ao padrão";
                    t["General"] = "Geral"; t["Open on Startup"] = "Abrir ao iniciar";
                    t["Show Warning Banner"] = "Mostrar banner de aviso";
                    t["Show Player Overlay"] = "Mostrar sobreposição de jogadores";
                    t["Colored Player Names"] = "Nomes de jogadores coloridos";
                    t["Reset overlay position (drag it while this menu is open)"] = "Redefinir posição da sobreposição (arraste-a com este menu aberto)";
                    t["Keybinds"] = "Atalhos de teclado";
                    t["Toggle Menu Key:"] = "Tecla do menu:"; t["Press any key..."] = "Pressione uma tecla...";
                    t["Banner key:"] = "Tecla do banner:"; t["Overlay key:"] = "Tecla da sobreposição:";
                    t["Protection Rules"] = "Regras de proteção"; t["RPC Shield"] = "Escudo RPC";
                    t["Anti-Fling Guard"] = "Proteção anti-arremesso";
                    t["Opacity"] = "Opacidade"; t["Banner background"] = "Fundo do banner";
                    t["Banner text"] = "Texto do banner"; t["Overlay background"] = "Fundo da sobreposição";
                    t["Overlay text"] = "Texto da sobreposição"; t["Menu background"] = "Fundo do menu";
                    // "Box / bubble" is one key, slash and spaces included. The value keeps the
                    // same slash-and-space shape, "Caixa / balão".
                    t["Box / bubble"] = "Caixa / balão";
                    t["Customize"] = "Personalizar"; t["Corner Roundness: {0} px"] = "Arredondamento dos cantos: {0} px";
                    t["Color Picker: choose what to color"] = "Seletor de cor: escolha o que colorir";
                    t["Editing: {0}"] = "Editando: {0}"; t["Press a key..."] = "Pressione uma tecla...";
                    t["None"] = "Nenhuma"; t["Clear"] = "Limpar"; t["Reset"] = "Redefinir";
                    t["Extra Detectors"] = "Detectores extras";
                    t["Enable Extra Detectors"] = "Ativar detectores extras";
                    t["Enable all"] = "Ativar todos"; t["Disable all"] = "Desativar todos";
                    t["Test banner"] = "Testar banner";
                    t["Reset launcher position"] = "Redefinir posição do lançador";
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "Arraste a caixa do lançador para movê-la; ela aparece com este menu fechado.";
                    t["Show Launcher Button"] = "Mostrar botão lançador"; t["Launcher key:"] = "Tecla do lançador:";
                    t["Original checks"] = "Verificações originais";
                    t["Auto-Kick (Host)"] = "Expulsão automática (anfitrião)";
                    t["Anti-Item Flooding (Host)"] = "Anti-inundação de itens (anfitrião)";
                    // Within this case "● LIVE" is translated to "● AO VIVO", while "● OFFLINE" is
                    // stored unchanged. Each status string is decided entry by entry, and the
                    // bullet stays in both.
                    t["Refresh"] = "Atualizar"; t["● LIVE"] = "● AO VIVO"; t["● OFFLINE"] = "● OFFLINE";
                    // The value keeps the three-space gaps: 2, 0 and 5 give "Jogadores 2   Alertas
                    // 0   Eventos 5".
                    t["Players {0}   Flags {1}   Events {2}"] = "Jogadores {0}   Alertas {1}   Eventos {2}";
                    t["Remote sync: {0}/{1}"] = "Sincronização remota: {0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "Nenhum jogador remoto conectado; as verificações locais de movimento e pouso estão ativas.";
                    t["No players are being tracked yet."] = "Nenhum jogador está sendo rastreado ainda.";
                    t["Not connected to Photon. Join a lobby to track players."] = "Não conectado ao Photon. Entre em um lobby para rastrear jogadores.";
                    t["If other players are present, wait for their character sync packets."] = "Se houver outros jogadores, aguarde os pacotes de sincronização do personagem deles.";
                    t["[HOST]"] = "[ANFITRIÃO]"; t["[LOCAL]"] = "[LOCAL]"; t["[TRUSTED]"] = "[CONFIÁVEL]";
                    t["Cheating"] = "Trapaceando"; t["High risk"] = "Risco alto"; t["Medium risk"] = "Risco médio";
                    t["Low risk"] = "Risco baixo"; t["Clean"] = "Limpo";
                    t["Untrust"] = "Remover confiança"; t["Trust"] = "Confiar"; t["Unmute"] = "Reativar"; t["Mute"] = "Silenciar";
                    t["Kick"] = "Expulsar"; t["Ban"] = "Banir";
                    // The three placeholders stay in order with the same literal plus sign and
                    // middle dot. Only "Latest" becomes "Último", and "History" on this line
                    // becomes "Histórico".
                    t["Latest: {0}  +{1}  ·  {2}"] = "Último: {0}  +{1}  ·  {2}"; t["History ({0})"] = "Histórico ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "Confiável · a pontuação de suspeita está desativada.";
                    t["Local player · movement and landing checks are monitored."] = "Jogador local · as verificações de movimento e pouso são monitoradas.";
                    t["Waiting for remote movement data."] = "Aguardando dados de movimento remoto.";
                    t["No recent movement sync received."] = "Nenhuma sincronização de movimento recente recebida.";
                    t["Movement sync active · no detections recorded."] = "Sincronização de movimento ativa · nenhuma detecção registrada.";
                    t["…and {0} older event(s)"] = "…e {0} evento(s) mais antigo(s)";
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} para ocultar";
                    // These tab names are reused by the sentence a few lines down, which tells the
                    // user to find the "Lista negra" button in "Vigia do lobby". The values on
                    // this line and the next must stay consistent with that sentence.
                    t["Lobby Watch"] = "Vigia do lobby"; t["Color & Settings"] = "Cor e configurações";
                    t["Blacklist"] = "Lista negra"; t["Unblacklist"] = "Tirar da lista";
                    t["Kick blacklisted players and mods (Host)"] = "Expulsar jogadores e mods da lista negra (anfitrião)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "Só o anfitrião da sala pode impedir jogadores; como cliente você só recebe um aviso.";
                    t["Player blacklist ({0})"] = "Jogadores na lista negra ({0})"; t["Mod blacklist ({0})"] = "Mods na lista negra ({0})";
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Ainda não há jogadores na lista negra. Use o botão Lista negra em um jogador no Vigia do lobby.";
                    t["Remove"] = "Remover"; t["No blacklisted mods yet."] = "Ainda não há mods na lista negra.";
                    t["Mod name:"] = "Nome do mod:"; t["Add"] = "Adicionar";
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Um jogador com um mod da lista negra é expulso enquanto o tiver. Ao removê-lo, ele pode entrar de novo. Um nome corresponde a qualquer mod que o contenha.";
                    // The percent sign after {0} survives, so 90 yields "Tamanho do menu: 90%".
                    // The short "Reset overlay position" key on the same line gets its own,
                    // shorter value, "Redefinir sobreposição".
                    t["Menu size: {0}%"] = "Tamanho do menu: {0}%"; t["Reset overlay position"] = "Redefinir sobreposição";
                    t["Drag the overlay while this menu is open to move it."] = "Arraste a sobreposição com este menu aberto para movê-la.";
                    t["Text size: {0}%"] = "Tamanho do texto: {0}%"; t["Language"] = "Idioma"; t["Translations are machine-written; flag text and logs stay English."] = "As traduções são automáticas; avisos e logs continuam em inglês.";
                    t["Menu"] = "Menu"; t["Banner"] = "Banner"; t["Overlay"] = "Sobreposição";
                    t["Menu boxes / bubbles"] = "Caixas / balões do menu"; t["Banner title"] = "Título do banner";
                    t["Banner detail"] = "Detalhe do banner"; t["Banner accent bar"] = "Barra de destaque do banner";
                    t["Overlay names"] = "Nomes da sobreposição"; t["Overlay accent line"] = "Linha de destaque da sobreposição";
                    t["background"] = "fundo"; t["boxes / bubbles"] = "caixas / balões"; t["title"] = "título"; t["detail"] = "detalhe";
                    t["accent bar"] = "barra de destaque"; t["names"] = "nomes"; t["accent line"] = "linha de destaque";

                    t["Proof"] = "Prueba"; t["Strong"] = "Forte"; t["Medium"] = "Médio"; t["Weak"] = "Fraco";
                    // The detection-name group follows. "Velocity" on this line and "Speed" a few
                    // lines down both become "Velocidade", so Portuguese readers see one word for
                    // two English labels.
                    t["Item Flood"] = "Inundação de itens"; t["Airborne"] = "No ar"; t["Velocity"] = "Velocidade";
                    t["Teleport (original)"] = "Teletransporte (original)"; t["Landing / Fall"] = "Pouso / queda";
                    t["Puppeteer"] = "Titereiro"; t["Force spam"] = "Spam forçado"; t["Foreign revive"] = "Reanimação alheia";
                    t["Self-warp"] = "Autoteletransporte"; t["Item from nothing"] = "Item do nada"; t["Flight"] = "Voo";
                    t["Noclip"] = "Noclip"; t["Endless stamina"] = "Estamina infinita"; t["Teleport"] = "Teletransporte";
                    t["No hunger"] = "Sem fome"; t["Speed"] = "Velocidade"; t["Impossible landing"] = "Pouso impossível";
                    // "Earrape" stays as the English word in the Portuguese value, while "Replayed
                    // clip" and "Not speech" on the same line are translated.
                    t["Replayed clip"] = "Clipe repetido"; t["Earrape"] = "Earrape"; t["Not speech"] = "Não é fala";
                    t["Nonstop audio"] = "Áudio contínuo"; t["Kick without being host"] = "Expulsar sem ser anfitrião";
                    t["Timer change without being host"] = "Mudança de cronômetro sem ser anfitrião"; t["Immune to cold/heat"] = "Imune a frio/calor";
                    t["Super jump"] = "Super pulo"; t["Spawn request to host"] = "Pedido de spawn ao anfitrião"; t["Impossible item"] = "Item impossível";
                    t["Out-of-biome item"] = "Item fora do bioma"; t["Unnatural item"] = "Item não natural";
                    // The lower-case "Item flood" key repeats the value given to "Item Flood" at
                    // the start of this block. Both keys must stay because lookups distinguish
                    // them by case.
                    t["Item flood"] = "Inundação de itens"; t["Forced mute"] = "Silêncio forçado"; t["Forced run end"] = "Fim de partida forçado";
                    t["Fling"] = "Arremesso"; t["Ignored a kick"] = "Ignorou uma expulsão"; t["Impossible push"] = "Empurrão impossível";
                    t["Walking on air"] = "Andar no ar"; t["Defying gravity"] = "Desafiar a gravidade";
                    // Ends the Portuguese case. Control leaves the switch and goes to the return
                    // below.
                    break;
                // French, code "fr". French punctuation rules show up in several values of this
                // case, where a space is added before a colon that the English key does not have.
                case "fr":
                    t["Mods"] = "Mods";
                    // Substituting 12 gives "12 installés (liste exacte de BepInEx)", with {0}
                    // still at the front.
                    t["{0} installed (exact list from BepInEx)"] = "{0} installés (liste exacte de BepInEx)";
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "{0} mod(s), partagés par leur BadScoutWatcher";
                    t["{0} identified, {1} unidentified signal(s)"] = "{0} identifiés, {1} signal(aux) non identifié(s)";
                    t["The plugin list has not been read yet."] = "La liste des plugins n'a pas encore été lue.";
                    t["No mod signals seen from this player yet."] = "Aucun signal de mod vu pour ce joueur pour l'instant.";
                    t["+ {0} more (their list was too long to share in full)"] = "+ {0} de plus (leur liste était trop longue pour être partagée en entier)";
                    t["Not in their shared list (but seen sending data)"] = "Absent de leur liste partagée (mais vu en train d'envoyer des données)";
                    t["Unidentified signals"] = "Signaux non identifiés";
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Une liste partagée est ce que signale le mod du joueur lui-même. Elle peut être modifiée : considérez-la comme une déclaration.";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Seuls les mods qui envoient des données réseau sont visibles. Demandez au joueur d'utiliser BadScoutWatcher pour une liste exacte.";
                    t["Unknown Scout"] = "Scout inconnu"; t["No other players"] = "Aucun autre joueur"; t["HOST"] = "HÔTE";
                    t["TRUSTED"] = "DE CONFIANCE"; t["+{0} more"] = "+{0} de plus";
                    // The values add a space before the colon ("saturation : {0}"). The keys have
                    // no such space, so a value may add or drop characters around a placeholder as
                    // long as the placeholder itself remains.
                    t["Coloring / saturation: {0}"] = "Coloration / saturation : {0}"; t["Black / white: {0}"] = "Noir / blanc : {0}";
                    // "Hex :" follows the same spaced-colon rule, while the key on the left stays
                    // "Hex:". The lookup uses only the key, so the extra space has no effect on
                    // matching.
                    t["Hex:"] = "Hex :"; t["Apply"] = "Appliquer";
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "Saisissez un code hexadécimal RGB à 6 chiffres, par ex. #B51A68.";
                    // The placeholder stays in the middle. Substituting "Opacité" reads
                    // "Réinitialiser Opacité par défaut".
                    t["Reset {0} to default"] = "Réinitialiser {0} par défaut";
                    t["General"] = "Général"; t["Open on Startup"] = "Ouvrir au démarrage";
                    t["Show Warning Banner"] = "Afficher la bannière d'alerte";
                    t["Show Player Overlay"] = "Afficher la surcouche des joueurs";
                    t["Colored Player Names"] = "Pseudos des joueurs en couleur";
                    t["Reset overlay position (drag it while this menu is open)"] = "Réinitialiser la position de la surcouche (faites-la glisser menu ouvert)";
                    t["Keybinds"] = "Raccourcis clavier";
                    t["Toggle Menu Key:"] = "Touche du menu :"; t["Press any key..."] = "Appuyez sur une touche...";
                    t["Banner key:"] = "Touche de la bannière :"; t["Overlay key:"] = "Touche de la surcouche :";
                    t["Protection Rules"] = "Règles de protection"; t["RPC Shield"] = "Bouclier RPC";
                    t["Anti-Fling Guard"] = "Garde anti-projection";
                    t["Opacity"] = "Opacité"; t["Banner background"] = "Fond de la bannière";
                    t["Banner text"] = "Texte de la bannière"; t["Overlay background"] = "Fond de la surcouche";
                    t["Overlay text"] = "Texte de la surcouche"; t["Menu background"] = "Fond du menu";
                    t["Box / bubble"] = "Boîte / bulle";
                    t["Customize"] = "Personnaliser"; t["Corner Roundness: {0} px"] = "Arrondi des coins : {0} px";
                    t["Color Picker: choose what to color"] = "Sélecteur de couleur : choisissez quoi colorer";
                    t["Editing: {0}"] = "Édition : {0}"; t["Press a key..."] = "Appuyez sur une touche...";
                    // "Reset" is shortened to "Réinit." with a trailing period, the same short
                    // form used for "Reset overlay position" later in this case.
                    t["None"] = "Aucune"; t["Clear"] = "Effacer"; t["Reset"] = "Réinit.";
                    t["Extra Detectors"] = "Détecteurs supplémentaires";
                    t["Enable Extra Detectors"] = "Activer les détecteurs supplémentaires";
                    t["Enable all"] = "Tout activer"; t["Disable all"] = "Tout désactiver";
                    t["Test banner"] = "Tester la bannière";
                    t["Reset launcher position"] = "Réinitialiser la position du lanceur";
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "Faites glisser la boîte du lanceur pour la déplacer ; elle s'affiche quand ce menu est fermé.";
                    t["Show Launcher Button"] = "Afficher le bouton lanceur"; t["Launcher key:"] = "Touche du lanceur :";
                    t["Original checks"] = "Vérifications d'origine";
                    t["Auto-Kick (Host)"] = "Expulsion auto (hôte)";
                    t["Anti-Item Flooding (Host)"] = "Anti-inondation d'objets (hôte)";
                    t["Refresh"] = "Actualiser"; t["● LIVE"] = "● EN DIRECT"; t["● OFFLINE"] = "● HORS LIGNE";
                    // The triple-space gaps are kept. Substituting 3, 1 and 40 yields "Joueurs 3
                    // Alertes 1   Événements 40".
                    t["Players {0}   Flags {1}   Events {2}"] = "Joueurs {0}   Alertes {1}   Événements {2}";
                    t["Remote sync: {0}/{1}"] = "Synchro à distance : {0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "Aucun joueur distant connecté ; les vérifications locales de mouvement et d'atterrissage sont actives.";
                    t["No players are being tracked yet."] = "Aucun joueur n'est encore suivi.";
                    t["Not connected to Photon. Join a lobby to track players."] = "Non connecté à Photon. Rejoignez un salon pour suivre les joueurs.";
                    t["If other players are present, wait for their character sync packets."] = "S'il y a d'autres joueurs, attendez leurs paquets de synchronisation de personnage.";
                    // Unlike Spanish and Portuguese, French translates both the bare "HOST" key
                    // ("HÔTE") and the bracketed "[HOST]" key ("[HÔTE]").
                    t["[HOST]"] = "[HÔTE]"; t["[LOCAL]"] = "[LOCAL]"; t["[TRUSTED]"] = "[DE CONFIANCE]";
                    t["Cheating"] = "Triche"; t["High risk"] = "Risque élevé"; t["Medium risk"] = "Risque moyen";
                    t["Low risk"] = "Risque faible"; t["Clean"] = "Aucun souci";
                    t["Untrust"] = "Retirer la confiance"; t["Trust"] = "Faire confiance"; t["Unmute"] = "Réactiver"; t["Mute"] = "Couper le son";
                    t["Kick"] = "Expulser"; t["Ban"] = "Bannir";
                    // The value keeps the two-space gaps and literal symbols, and adds a space
                    // before the colon: X, 15 and Y give "Dernier : X  +15  ·  Y".
                    t["Latest: {0}  +{1}  ·  {2}"] = "Dernier : {0}  +{1}  ·  {2}"; t["History ({0})"] = "Historique ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "De confiance · le score de suspicion est désactivé.";
                    t["Local player · movement and landing checks are monitored."] = "Joueur local · les vérifications de mouvement et d'atterrissage sont surveillées.";
                    t["Waiting for remote movement data."] = "En attente des données de mouvement distantes.";
                    t["No recent movement sync received."] = "Aucune synchronisation de mouvement récente reçue.";
                    t["Movement sync active · no detections recorded."] = "Synchronisation du mouvement active · aucune détection enregistrée.";
                    t["…and {0} older event(s)"] = "…et {0} événement(s) plus ancien(s)";
                    // {0} and {1} stay in order: "1.0" and "F1" give "v1.0  ·  F1 pour masquer".
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} pour masquer";
                    t["Lobby Watch"] = "Surveillance du salon"; t["Color & Settings"] = "Couleur et réglages";
                    t["Blacklist"] = "Liste noire"; t["Unblacklist"] = "Retirer de la liste";
                    t["Kick blacklisted players and mods (Host)"] = "Expulser joueurs et mods de la liste noire (hôte)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "Seul l'hôte peut écarter des joueurs ; en tant que client, vous recevez seulement un avertissement.";
                    t["Player blacklist ({0})"] = "Joueurs en liste noire ({0})"; t["Mod blacklist ({0})"] = "Mods en liste noire ({0})";
                    // The sentence names "Liste noire" and "Surveillance du salon", the values
                    // given to "Blacklist" and "Lobby Watch" a few lines up. The three entries
                    // have to be edited together to stay consistent.
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Aucun joueur en liste noire. Utilisez le bouton Liste noire d'un joueur dans Surveillance du salon.";
                    t["Remove"] = "Retirer"; t["No blacklisted mods yet."] = "Aucun mod en liste noire.";
                    t["Mod name:"] = "Nom du mod :"; t["Add"] = "Ajouter";
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Un joueur avec un mod en liste noire est expulsé tant qu'il l'a. Une fois retiré, il peut revenir. Un nom correspond à tout mod qui le contient.";
                    // The short reset key gets the abbreviated "Réinit. la surcouche", distinct
                    // from the longer value given earlier to the key that carries the drag hint.
                    t["Menu size: {0}%"] = "Taille du menu : {0}%"; t["Reset overlay position"] = "Réinit. la surcouche";
                    t["Drag the overlay while this menu is open to move it."] = "Faites glisser la surcouche, menu ouvert, pour la déplacer.";
                    // Substituting 110 into the text-size value yields "Taille du texte : 110%",
                    // with a space before the colon but none before the percent sign.
                    t["Text size: {0}%"] = "Taille du texte : {0}%"; t["Language"] = "Langue"; t["Translations are machine-written; flag text and logs stay English."] = "Les traductions sont automatiques ; les alertes et journaux restent en anglais.";
                    t["Menu"] = "Menu"; t["Banner"] = "Bannière"; t["Overlay"] = "Surcouche";
                    t["Menu boxes / bubbles"] = "Boîtes / bulles du menu"; t["Banner title"] = "Titre de la bannière";
                    t["Banner detail"] = "Détail de la bannière"; t["Banner accent bar"] = "Barre d'accent de la bannière";
                    t["Overlay names"] = "Noms de la surcouche"; t["Overlay accent line"] = "Ligne d'accent de la surcouche";
                    t["background"] = "fond"; t["boxes / bubbles"] = "boîtes / bulles"; t["title"] = "titre"; t["detail"] = "détail";
                    t["accent bar"] = "barre d'accent"; t["names"] = "noms"; t["accent line"] = "ligne d'accent";

                    // The detection-name group for French. Here "Velocity" and "Speed" (a few
                    // lines down) receive different words, "Vélocité" and "Vitesse", so the two
                    // labels remain distinguishable.
                    t["Proof"] = "Preuve"; t["Strong"] = "Fort"; t["Medium"] = "Moyen"; t["Weak"] = "Faible";
                    t["Item Flood"] = "Inondation d'objets"; t["Airborne"] = "En l'air"; t["Velocity"] = "Vélocité";
                    t["Teleport (original)"] = "Téléportation (origine)"; t["Landing / Fall"] = "Atterrissage / chute";
                    t["Puppeteer"] = "Marionnettiste"; t["Force spam"] = "Spam forcé"; t["Foreign revive"] = "Réanimation étrangère";
                    t["Self-warp"] = "Auto-téléportation"; t["Item from nothing"] = "Objet venu de nulle part"; t["Flight"] = "Vol";
                    t["Noclip"] = "Noclip"; t["Endless stamina"] = "Endurance infinie"; t["Teleport"] = "Téléportation";
                    t["No hunger"] = "Sans faim"; t["Speed"] = "Vitesse"; t["Impossible landing"] = "Atterrissage impossible";
                    // "Earrape" is again kept in English inside the French value.
                    t["Replayed clip"] = "Clip rejoué"; t["Earrape"] = "Earrape"; t["Not speech"] = "Pas de la parole";
                    t["Nonstop audio"] = "Audio sans arrêt"; t["Kick without being host"] = "Expulsion sans être hôte";
                    t["Timer change without being host"] = "Changement de minuteur sans être hôte"; t["Immune to cold/heat"] = "Immunisé au froid/chaud";
                    t["Super jump"] = "Super saut"; t["Spawn request to host"] = "Demande d'apparition à l'hôte"; t["Impossible item"] = "Objet impossible";
                    t["Out-of-biome item"] = "Objet hors biome"; t["Unnatural item"] = "Objet non naturel";
                    // Both "Item Flood" and "Item flood" carry "Inondation d'objets". The
                    // apostrophe is a plain character inside the C# string literal and needs no
                    // escaping.
                    t["Item flood"] = "Inondation d'objets"; t["Forced mute"] = "Mute forcé"; t["Forced run end"] = "Fin de partie forcée";
                    t["Fling"] = "Projection"; t["Ignored a kick"] = "A ignoré une expulsion"; t["Impossible push"] = "Poussée impossible";
                    t["Walking on air"] = "Marcher dans les airs"; t["Defying gravity"] = "Défier la gravité";
                    // Ends the French case.
                    break;
                // German, code "de". Several keys in this case keep the English words as values,
                // so identical key and value pairs are more frequent here.
                case "de":
                    t["Mods"] = "Mods";
                    // Substituting 12 gives "12 installiert (genaue Liste von BepInEx)".
                    t["{0} installed (exact list from BepInEx)"] = "{0} installiert (genaue Liste von BepInEx)";
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "{0} Mod(s), von deren BadScoutWatcher geteilt";
                    t["{0} identified, {1} unidentified signal(s)"] = "{0} erkannt, {1} unbekannte(s) Signal(e)";
                    t["The plugin list has not been read yet."] = "Die Plugin-Liste wurde noch nicht gelesen.";
                    t["No mod signals seen from this player yet."] = "Von diesem Spieler wurden noch keine Mod-Signale gesehen.";
                    t["+ {0} more (their list was too long to share in full)"] = "+ {0} weitere (die Liste war zu lang, um sie vollständig zu teilen)";
                    t["Not in their shared list (but seen sending data)"] = "Nicht in der geteilten Liste (sendet aber Daten)";
                    t["Unidentified signals"] = "Unbekannte Signale";
                    // The English key ends with "treat it as a declaration". The German value
                    // rephrases this freely; only the key has to match the English text exactly.
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Eine geteilte Liste ist das, was der Mod des Spielers selbst meldet. Sie kann verändert werden, also behandle sie als Angabe des Spielers.";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Nur Mods, die Netzwerkdaten senden, sind sichtbar. Bitte den Spieler, BadScoutWatcher zu nutzen, um eine genaue Liste zu erhalten.";
                    t["Unknown Scout"] = "Unbekannter Scout"; t["No other players"] = "Keine anderen Spieler"; t["HOST"] = "HOST";
                    t["TRUSTED"] = "VERTRAUT"; t["+{0} more"] = "+{0} weitere";
                    t["Coloring / saturation: {0}"] = "Färbung / Sättigung: {0}"; t["Black / white: {0}"] = "Schwarz / Weiß: {0}";
                    t["Hex:"] = "Hex:"; t["Apply"] = "Anwenden";
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "Gib einen 6-stelligen RGB-Hexcode ein, z. B. #B51A68.";
                    // The placeholder moves to the front of the value. Substituting "Deckkraft"
                    // gives "Deckkraft auf Standard zurücksetzen", while the English key has {0}
                    // in the middle.
                    t["Reset {0} to default"] = "{0} auf Standard zurücksetzen";
                    t["General"] = "Allgemein"; t["Open on Startup"] = "Beim Start öffnen";
                    t["Show Warning Banner"] = "Warnbanner anzeigen";
                    t["Show Player Overlay"] = "Spieler-Overlay anzeigen";
                    t["Colored Player Names"] = "Farbige Spielernamen";
                    t["Reset overlay position (drag it while this menu is open)"] = "Overlay-Position zurücksetzen (bei geöffnetem Menü ziehen)";
                    t["Keybinds"] = "Tastenbelegung";
                    t["Toggle Menu Key:"] = "Menü-Taste:"; t["Press any key..."] = "Beliebige Taste drücken...";
                    t["Banner key:"] = "Banner-Taste:"; t["Overlay key:"] = "Overlay-Taste:";
                    t["Protection Rules"] = "Schutzregeln"; t["RPC Shield"] = "RPC-Schutz";
                    t["Anti-Fling Guard"] = "Anti-Fling-Schutz";
                    t["Opacity"] = "Deckkraft"; t["Banner background"] = "Banner-Hintergrund";
                    t["Banner text"] = "Banner-Text"; t["Overlay background"] = "Overlay-Hintergrund";
                    t["Overlay text"] = "Overlay-Text"; t["Menu background"] = "Menü-Hintergrund";
                    t["Box / bubble"] = "Box / Blase";
                    t["Customize"] = "Anpassen"; t["Corner Roundness: {0} px"] = "Eckenrundung: {0} px";
                    t["Color Picker: choose what to color"] = "Farbwähler: Wähle, was gefärbt wird";
                    t["Editing: {0}"] = "Bearbeitet: {0}"; t["Press a key..."] = "Taste drücken...";
                    t["None"] = "Keine"; t["Clear"] = "Löschen"; t["Reset"] = "Zurücksetzen";
                    t["Extra Detectors"] = "Zusatz-Detektoren";
                    t["Enable Extra Detectors"] = "Zusatz-Detektoren aktivieren";
                    t["Enable all"] = "Alle aktivieren"; t["Disable all"] = "Alle deaktivieren";
                    t["Test banner"] = "Banner testen";
                    t["Reset launcher position"] = "Starter-Position zurücksetzen";
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "Ziehe das Starter-Feld, um es zu verschieben; es wird angezeigt, solange dieses Menü geschlossen ist.";
                    t["Show Launcher Button"] = "Starter-Button anzeigen"; t["Launcher key:"] = "Starter-Taste:";
                    t["Original checks"] = "Ursprüngliche Prüfungen";
                    // The value equals the key, "Auto-Kick (Host)", while "Anti-Item Flooding
                    // (Host)" on the next line is translated. Whether a label changes is set entry
                    // by entry.
                    t["Auto-Kick (Host)"] = "Auto-Kick (Host)";
                    t["Anti-Item Flooding (Host)"] = "Anti-Item-Flut (Host)";
                    // Both status strings, "● LIVE" and "● OFFLINE", are stored unchanged in
                    // German.
                    t["Refresh"] = "Aktualisieren"; t["● LIVE"] = "● LIVE"; t["● OFFLINE"] = "● OFFLINE";
                    // "Flags" stays in English while "Players" and "Events" are translated. The
                    // triple-space gaps between counters are kept.
                    t["Players {0}   Flags {1}   Events {2}"] = "Spieler {0}   Flags {1}   Ereignisse {2}";
                    t["Remote sync: {0}/{1}"] = "Remote-Sync: {0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "Keine Remote-Spieler verbunden; lokale Bewegungs- und Landeprüfungen sind aktiv.";
                    t["No players are being tracked yet."] = "Es werden noch keine Spieler verfolgt.";
                    t["Not connected to Photon. Join a lobby to track players."] = "Nicht mit Photon verbunden. Tritt einer Lobby bei, um Spieler zu verfolgen.";
                    t["If other players are present, wait for their character sync packets."] = "Falls andere Spieler da sind, warte auf deren Charakter-Sync-Pakete.";
                    t["[HOST]"] = "[HOST]"; t["[LOCAL]"] = "[LOKAL]"; t["[TRUSTED]"] = "[VERTRAUT]";
                    // "Cheating" maps to itself, while the four other status phrases on these two
                    // lines are translated.
                    t["Cheating"] = "Cheating"; t["High risk"] = "Hohes Risiko"; t["Medium risk"] = "Mittleres Risiko";
                    t["Low risk"] = "Geringes Risiko"; t["Clean"] = "Unauffällig";
                    t["Untrust"] = "Vertrauen entziehen"; t["Trust"] = "Vertrauen"; t["Unmute"] = "Stumm aus"; t["Mute"] = "Stumm";
                    t["Kick"] = "Kicken"; t["Ban"] = "Bannen";
                    t["Latest: {0}  +{1}  ·  {2}"] = "Zuletzt: {0}  +{1}  ·  {2}"; t["History ({0})"] = "Verlauf ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "Vertraut · Verdachtsbewertung ist deaktiviert.";
                    t["Local player · movement and landing checks are monitored."] = "Lokaler Spieler · Bewegungs- und Landeprüfungen werden überwacht.";
                    t["Waiting for remote movement data."] = "Warte auf Remote-Bewegungsdaten.";
                    t["No recent movement sync received."] = "Keine aktuelle Bewegungs-Synchronisation empfangen.";
                    t["Movement sync active · no detections recorded."] = "Bewegungs-Sync aktiv · keine Erkennungen aufgezeichnet.";
                    // The parenthesised endings "ältere(s) Ereignis(se)" cover singular and
                    // plural. Substituting 1 or 9 gives the same wording around the number.
                    t["…and {0} older event(s)"] = "…und {0} ältere(s) Ereignis(se)";
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} zum Ausblenden";
                    t["Lobby Watch"] = "Lobby-Überwachung"; t["Color & Settings"] = "Farbe & Einstellungen";
                    // "Blacklist" is kept in English, while "Unblacklist" becomes "Von Liste
                    // nehmen". The sentence a few lines down refers to a "Blacklist-Knopf" to
                    // match the first value.
                    t["Blacklist"] = "Blacklist"; t["Unblacklist"] = "Von Liste nehmen";
                    t["Kick blacklisted players and mods (Host)"] = "Gesperrte Spieler und Mods kicken (Host)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "Nur der Host kann Spieler fernhalten; als Client erhältst du nur eine Warnung.";
                    t["Player blacklist ({0})"] = "Gesperrte Spieler ({0})"; t["Mod blacklist ({0})"] = "Gesperrte Mods ({0})";
                    // The sentence names "Lobby-Überwachung", the value given to "Lobby Watch" a
                    // few lines up. Renaming that tab in German means editing this value too.
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Noch keine gesperrten Spieler. Nutze den Blacklist-Knopf bei einem Spieler in der Lobby-Überwachung.";
                    t["Remove"] = "Entfernen"; t["No blacklisted mods yet."] = "Noch keine gesperrten Mods.";
                    t["Mod name:"] = "Mod-Name:"; t["Add"] = "Hinzufügen";
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Ein Spieler mit gesperrtem Mod wird gekickt, solange er ihn hat. Nach dem Entfernen kann er wieder beitreten. Ein Name passt zu jedem Mod, der ihn enthält.";
                    t["Menu size: {0}%"] = "Menügröße: {0}%"; t["Reset overlay position"] = "Overlay zurücksetzen";
                    t["Drag the overlay while this menu is open to move it."] = "Ziehe das Overlay bei geöffnetem Menü, um es zu verschieben.";
                    // Substituting 100 into the text-size value gives "Textgröße: 100%".
                    t["Text size: {0}%"] = "Textgröße: {0}%"; t["Language"] = "Sprache"; t["Translations are machine-written; flag text and logs stay English."] = "Übersetzungen sind maschinell; Flag-Texte und Logs bleiben Englisch.";
                    t["Menu"] = "Menü"; t["Banner"] = "Banner"; t["Overlay"] = "Overlay";
                    t["Menu boxes / bubbles"] = "Menü-Boxen / Blasen"; t["Banner title"] = "Banner-Titel";
                    t["Banner detail"] = "Banner-Detail"; t["Banner accent bar"] = "Banner-Akzentleiste";
                    t["Overlay names"] = "Overlay-Namen"; t["Overlay accent line"] = "Overlay-Akzentlinie";
                    t["background"] = "Hintergrund"; t["boxes / bubbles"] = "Boxen / Blasen"; t["title"] = "Titel"; t["detail"] = "Detail";
                    t["accent bar"] = "Akzentleiste"; t["names"] = "Namen"; t["accent line"] = "Akzentlinie";

                    // The German strength words are plain adjectives and nouns; "Medium" becomes
                    // "Mittel", separate from "Mittleres Risiko" given earlier to "Medium risk".
                    t["Proof"] = "Beweis"; t["Strong"] = "Stark"; t["Medium"] = "Mittel"; t["Weak"] = "Schwach";
                    // "Velocity" becomes "Geschwindigkeit" here and "Speed" becomes "Tempo"
                    // further down, so German keeps the two labels apart.
                    t["Item Flood"] = "Item-Flut"; t["Airborne"] = "In der Luft"; t["Velocity"] = "Geschwindigkeit";
                    t["Teleport (original)"] = "Teleport (original)"; t["Landing / Fall"] = "Landung / Sturz";
                    t["Puppeteer"] = "Puppenspieler"; t["Force spam"] = "Erzwungener Spam"; t["Foreign revive"] = "Fremde Wiederbelebung";
                    t["Self-warp"] = "Selbst-Warp"; t["Item from nothing"] = "Item aus dem Nichts"; t["Flight"] = "Flug";
                    t["Noclip"] = "Noclip"; t["Endless stamina"] = "Unendliche Ausdauer"; t["Teleport"] = "Teleport";
                    t["No hunger"] = "Kein Hunger"; t["Speed"] = "Tempo"; t["Impossible landing"] = "Unmögliche Landung";
                    t["Replayed clip"] = "Wiedergegebener Clip"; t["Earrape"] = "Earrape"; t["Not speech"] = "Keine Sprache";
                    t["Nonstop audio"] = "Dauer-Audio"; t["Kick without being host"] = "Kick ohne Host zu sein";
                    t["Timer change without being host"] = "Timer-Änderung ohne Host zu sein"; t["Immune to cold/heat"] = "Immun gegen Kälte/Hitze";
                    t["Super jump"] = "Supersprung"; t["Spawn request to host"] = "Spawn-Anfrage an den Host"; t["Impossible item"] = "Unmögliches Item";
                    t["Out-of-biome item"] = "Item außerhalb des Bioms"; t["Unnatural item"] = "Unnatürliches Item";
                    t["Item flood"] = "Item-Flut"; t["Forced mute"] = "Erzwungenes Stummschalten"; t["Forced run end"] = "Erzwungenes Run-Ende";
                    // "Fling" maps to itself in German, while "Anti-Fling Guard" earlier in this
                    // case became "Anti-Fling-Schutz" with the English word kept inside.
                    t["Fling"] = "Fling"; t["Ignored a kick"] = "Kick ignoriert"; t["Impossible push"] = "Unmöglicher Stoß";
                    t["Walking on air"] = "Auf Luft laufen"; t["Defying gravity"] = "Schwerkraft trotzen";
                    // Ends the German case.
                    break;
                // Russian, code "ru". Several values in this case put the number after a label and
                // a colon instead of before a noun. This changes where the placeholder sits,
                // though the index stays the same.
                case "ru":
                    t["Mods"] = "Моды";
                    // The placeholder moves to the end: substituting 12 gives "Установлено: 12
                    // (точный список из BepInEx)", while the English key begins with {0}.
                    t["{0} installed (exact list from BepInEx)"] = "Установлено: {0} (точный список из BepInEx)";
                    // The same pattern: 3 yields "Модов: 3, переданы их BadScoutWatcher".
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "Модов: {0}, переданы их BadScoutWatcher";
                    t["{0} identified, {1} unidentified signal(s)"] = "Опознано: {0}, неопознанных сигналов: {1}";
                    t["The plugin list has not been read yet."] = "Список плагинов ещё не прочитан.";
                    t["No mod signals seen from this player yet."] = "От этого игрока пока не замечено сигналов модов.";
                    // The plus sign and space come first, then the number after "ещё".
                    // Substituting 4 gives "+ ещё 4 (их список слишком длинный ...)".
                    t["+ {0} more (their list was too long to share in full)"] = "+ ещё {0} (их список слишком длинный, чтобы передать целиком)";
                    t["Not in their shared list (but seen sending data)"] = "Нет в их списке (но замечен при отправке данных)";
                    t["Unidentified signals"] = "Неопознанные сигналы";
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Переданный список — это то, что сообщает мод самого игрока. Его можно подделать, так что считайте это заявлением игрока.";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Видны только моды, отправляющие сетевые данные. Попросите игрока установить BadScoutWatcher для точного списка.";
                    t["Unknown Scout"] = "Неизвестный скаут"; t["No other players"] = "Других игроков нет"; t["HOST"] = "ХОСТ";
                    // The compact key's value also has no space after the plus: 2 gives "+ещё 2".
                    // The key with the space further up stays separate.
                    t["TRUSTED"] = "ДОВЕРЕН"; t["+{0} more"] = "+ещё {0}";
                    t["Coloring / saturation: {0}"] = "Цвет / насыщенность: {0}"; t["Black / white: {0}"] = "Чёрный / белый: {0}";
                    t["Hex:"] = "Hex:"; t["Apply"] = "Применить";
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "Введите 6-значный hex-код RGB, например #B51A68.";
                    // {0} stays in the middle: substituting a label reads "Сбросить <label> по
                    // умолчанию".
                    t["Reset {0} to default"] = "Сбросить {0} по умолчанию";
                    t["General"] = "Общие"; t["Open on Startup"] = "Открывать при запуске";
                    t["Show Warning Banner"] = "Показывать баннер предупреждений";
                    t["Show Player Overlay"] = "Показывать оверлей игроков";
                    t["Colored Player Names"] = "Цветные имена игроков";
                    t["Reset overlay position (drag it while this menu is open)"] = "Сбросить позицию оверлея (перетаскивайте его при открытом меню)";
                    t["Keybinds"] = "Горячие клавиши";
                    t["Toggle Menu Key:"] = "Клавиша меню:"; t["Press any key..."] = "Нажмите любую клавишу...";
                    t["Banner key:"] = "Клавиша баннера:"; t["Overlay key:"] = "Клавиша оверлея:";
                    t["Protection Rules"] = "Правила защиты"; t["RPC Shield"] = "Щит RPC";
                    t["Anti-Fling Guard"] = "Защита от выбрасывания";
                    t["Opacity"] = "Прозрачность"; t["Banner background"] = "Фон баннера";
                    t["Banner text"] = "Текст баннера"; t["Overlay background"] = "Фон оверлея";
                    t["Overlay text"] = "Текст оверлея"; t["Menu background"] = "Фон меню";
                    t["Box / bubble"] = "Блок / пузырь";
                    t["Customize"] = "Настройка"; t["Corner Roundness: {0} px"] = "Скругление углов: {0} px";
                    t["Color Picker: choose what to color"] = "Выбор цвета: что раскрашивать";
                    t["Editing: {0}"] = "Редактируется: {0}"; t["Press a key..."] = "Нажмите клавишу...";
                    t["None"] = "Нет"; t["Clear"] = "Очистить"; t["Reset"] = "Сброс";
                    t["Extra Detectors"] = "Доп. детекторы";
                    t["Enable Extra Detectors"] = "Включить доп. детекторы";
                    t["Enable all"] = "Включить все"; t["Disable all"] = "Выключить все";
                    t["Test banner"] = "Проверить баннер";
                    t["Reset launcher position"] = "Сбросить позицию кнопки запуска";
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "Перетащите кнопку запуска, чтобы переместить её; она видна, когда это меню закрыто.";
                    t["Show Launcher Button"] = "Показывать кнопку запуска"; t["Launcher key:"] = "Клавиша кнопки запуска:";
                    t["Original checks"] = "Исходные проверки";
                    t["Auto-Kick (Host)"] = "Автокик (хост)";
                    t["Anti-Item Flooding (Host)"] = "Защита от флуда предметами (хост)";
                    t["Refresh"] = "Обновить"; t["● LIVE"] = "● В СЕТИ"; t["● OFFLINE"] = "● НЕ В СЕТИ";
                    // The triple-space gaps are kept. 5, 2 and 30 give "Игроков 5   Флагов 2
                    // Событий 30".
                    t["Players {0}   Flags {1}   Events {2}"] = "Игроков {0}   Флагов {1}   Событий {2}";
                    // The value uses the abbreviation "синхр." with a period right before the
                    // colon. Substituting 1 and 3 gives "Удалённая синхр.: 1/3".
                    t["Remote sync: {0}/{1}"] = "Удалённая синхр.: {0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "Удалённых игроков нет; активны локальные проверки движения и приземления.";
                    t["No players are being tracked yet."] = "Пока никто не отслеживается.";
                    t["Not connected to Photon. Join a lobby to track players."] = "Нет подключения к Photon. Войдите в лобби, чтобы отслеживать игроков.";
                    t["If other players are present, wait for their character sync packets."] = "Если рядом есть другие игроки, дождитесь их пакетов синхронизации персонажа.";
                    // Both "HOST" and "[HOST]" are translated in Russian, as "ХОСТ" and "[ХОСТ]".
                    t["[HOST]"] = "[ХОСТ]"; t["[LOCAL]"] = "[ЛОКАЛЬНЫЙ]"; t["[TRUSTED]"] = "[ДОВЕРЕН]";
                    t["Cheating"] = "Читерит"; t["High risk"] = "Высокий риск"; t["Medium risk"] = "Средний риск";
                    t["Low risk"] = "Низкий риск"; t["Clean"] = "Чисто";
                    t["Untrust"] = "Не доверять"; t["Trust"] = "Доверять"; t["Unmute"] = "Включить звук"; t["Mute"] = "Заглушить";
                    t["Kick"] = "Кикнуть"; t["Ban"] = "Забанить";
                    t["Latest: {0}  +{1}  ·  {2}"] = "Последнее: {0}  +{1}  ·  {2}"; t["History ({0})"] = "История ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "Доверенный · подсчёт подозрений отключён.";
                    t["Local player · movement and landing checks are monitored."] = "Локальный игрок · проверки движения и приземления активны.";
                    t["Waiting for remote movement data."] = "Ожидание данных о движении.";
                    t["No recent movement sync received."] = "Недавних данных синхронизации движения нет.";
                    t["Movement sync active · no detections recorded."] = "Синхронизация движения активна · срабатываний нет.";
                    // The value puts {0} between "ещё" and the noun phrase, giving for 6 "…и ещё 6
                    // старых событий". The single ellipsis character leads both key and value.
                    t["…and {0} older event(s)"] = "…и ещё {0} старых событий";
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} — скрыть";
                    t["Lobby Watch"] = "Наблюдение за лобби"; t["Color & Settings"] = "Цвет и настройки";
                    t["Blacklist"] = "Чёрный список"; t["Unblacklist"] = "Убрать из списка";
                    t["Kick blacklisted players and mods (Host)"] = "Кикать игроков и моды из чёрного списка (хост)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "Только хост комнаты может не пускать игроков; клиент получает лишь предупреждение.";
                    t["Player blacklist ({0})"] = "Чёрный список игроков ({0})"; t["Mod blacklist ({0})"] = "Чёрный список модов ({0})";
                    // The sentence quotes «Чёрный список» and «Наблюдение за лобби» in guillemets.
                    // These match the values given to "Blacklist" and "Lobby Watch" a few lines up
                    // and must be kept in step with them.
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Игроков в чёрном списке пока нет. Нажмите «Чёрный список» у игрока в разделе «Наблюдение за лобби».";
                    t["Remove"] = "Удалить"; t["No blacklisted mods yet."] = "Модов в чёрном списке пока нет.";
                    t["Mod name:"] = "Название мода:"; t["Add"] = "Добавить";
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Игрок с модом из чёрного списка кикается, пока этот мод установлен. После удаления мода он снова сможет зайти. Название совпадает с любым модом, содержащим его.";
                    t["Menu size: {0}%"] = "Размер меню: {0}%"; t["Reset overlay position"] = "Сбросить оверлей";
                    t["Drag the overlay while this menu is open to move it."] = "Перетащите оверлей при открытом меню, чтобы переместить его.";
                    // Substituting 100 gives "Размер текста: 100%"; the same line's long key about
                    // machine-written translations gets a full Russian sentence.
                    t["Text size: {0}%"] = "Размер текста: {0}%"; t["Language"] = "Язык"; t["Translations are machine-written; flag text and logs stay English."] = "Переводы машинные; тексты флагов и логи остаются на английском.";
                    t["Menu"] = "Меню"; t["Banner"] = "Баннер"; t["Overlay"] = "Оверлей";
                    t["Menu boxes / bubbles"] = "Блоки / пузыри меню"; t["Banner title"] = "Заголовок баннера";
                    t["Banner detail"] = "Детали баннера"; t["Banner accent bar"] = "Акцентная полоса баннера";
                    t["Overlay names"] = "Имена в оверлее"; t["Overlay accent line"] = "Акцентная линия оверлея";
                    t["background"] = "фон"; t["boxes / bubbles"] = "блоки / пузыри"; t["title"] = "заголовок"; t["detail"] = "детали";
                    t["accent bar"] = "акцентная полоса"; t["names"] = "имена"; t["accent line"] = "акцентная линия";

                    // The Russian strength words begin the detection-name group. "Medium" becomes
                    // "Средний", a separate value from "Средний риск" given earlier to "Medium
                    // risk".
                    t["Proof"] = "Доказано"; t["Strong"] = "Сильный"; t["Medium"] = "Средний"; t["Weak"] = "Слабый";
                    t["Item Flood"] = "Флуд предметами"; t["Airborne"] = "В воздухе"; t["Velocity"] = "Скорость";
                    t["Teleport (original)"] = "Телепорт (исходный)"; t["Landing / Fall"] = "Приземление / падение";
                    t["Puppeteer"] = "Кукловод"; t["Force spam"] = "Принудительный спам"; t["Foreign revive"] = "Чужое воскрешение";
                    t["Self-warp"] = "Само-телепорт"; t["Item from nothing"] = "Предмет из ниоткуда"; t["Flight"] = "Полёт";
                    // "Noclip" stays in Latin letters inside the Russian table, while "Endless
                    // stamina" and "Teleport" on the same line are translated.
                    t["Noclip"] = "Noclip"; t["Endless stamina"] = "Бесконечная выносливость"; t["Teleport"] = "Телепорт";
                    t["No hunger"] = "Без голода"; t["Speed"] = "Скорость"; t["Impossible landing"] = "Невозможное приземление";
                    // Unlike the five cases above, Russian replaces "Earrape" with a descriptive
                    // phrase.
                    t["Replayed clip"] = "Воспроизведённый клип"; t["Earrape"] = "Ухо-рвущий звук"; t["Not speech"] = "Не речь";
                    t["Nonstop audio"] = "Непрерывный звук"; t["Kick without being host"] = "Кик без прав хоста";
                    t["Timer change without being host"] = "Смена таймера без прав хоста"; t["Immune to cold/heat"] = "Иммунитет к холоду/жаре";
                    t["Super jump"] = "Суперпрыжок"; t["Spawn request to host"] = "Запрос спавна у хоста"; t["Impossible item"] = "Невозможный предмет";
                    t["Out-of-biome item"] = "Предмет не из биома"; t["Unnatural item"] = "Неестественный предмет";
                    // This case spreads the last six detection entries over four lines instead of
                    // three. Lines carry no meaning, so only the keys and their values matter.
                    t["Item flood"] = "Флуд предметами"; t["Forced mute"] = "Принудительное заглушение";
                    t["Forced run end"] = "Принудительное завершение забега"; t["Fling"] = "Выбрасывание";
                    t["Ignored a kick"] = "Проигнорировал кик"; t["Impossible push"] = "Невозможный толчок";
                    t["Walking on air"] = "Ходьба по воздуху"; t["Defying gravity"] = "Игнорирование гравитации";
                    // Ends the Russian case.
                    break;
                // Turkish, code "tr". Values in this case often place the number before an
                // uninflected noun or move placeholders to the end of the phrase.
                case "tr":
                    t["Mods"] = "Modlar";
                    t["{0} installed (exact list from BepInEx)"] = "{0} yüklü (BepInEx'ten kesin liste)";
                    // "{0} mod" carries no plural ending, because Turkish nouns stay singular
                    // after a numeral. Substituting 3 gives "3 mod, BadScoutWatcher'ları
                    // tarafından paylaşıldı".
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "{0} mod, BadScoutWatcher'ları tarafından paylaşıldı";
                    t["{0} identified, {1} unidentified signal(s)"] = "{0} tanımlandı, {1} tanımsız sinyal";
                    t["The plugin list has not been read yet."] = "Eklenti listesi henüz okunmadı.";
                    t["No mod signals seen from this player yet."] = "Bu oyuncudan henüz mod sinyali görülmedi.";
                    // Substituting 4 keeps the leading plus: "+ 4 tane daha (liste tamamen
                    // paylaşılamayacak kadar uzundu)".
                    t["+ {0} more (their list was too long to share in full)"] = "+ {0} tane daha (liste tamamen paylaşılamayacak kadar uzundu)";
                    t["Not in their shared list (but seen sending data)"] = "Paylaşılan listede yok (ama veri gönderirken görüldü)";
                    t["Unidentified signals"] = "Tanımsız sinyaller";
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "Paylaşılan liste, oyuncunun kendi modunun bildirdiğidir. Düzenlenebilir, bu yüzden bir beyan olarak değerlendirin.";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "Yalnızca ağ verisi gönderen modlar görülebilir. Kesin liste için oyuncudan BadScoutWatcher kullanmasını isteyin.";
                    t["Unknown Scout"] = "Bilinmeyen İzci"; t["No other players"] = "Başka oyuncu yok"; t["HOST"] = "HOST";
                    t["TRUSTED"] = "GÜVENİLİR"; t["+{0} more"] = "+{0} daha";
                    t["Coloring / saturation: {0}"] = "Renklendirme / doygunluk: {0}"; t["Black / white: {0}"] = "Siyah / beyaz: {0}";
                    t["Hex:"] = "Hex:"; t["Apply"] = "Uygula";
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "6 haneli bir RGB hex kodu girin, örneğin #B51A68.";
                    // The placeholder moves to the front and takes a suffixed noun after it: a
                    // label substituted for {0} is followed by "değerini varsayılana sıfırla".
                    t["Reset {0} to default"] = "{0} değerini varsayılana sıfırla";
                    t["General"] = "Genel"; t["Open on Startup"] = "Başlangıçta aç";
                    t["Show Warning Banner"] = "Uyarı bannerını göster";
                    t["Show Player Overlay"] = "Oyuncu katmanını göster";
                    t["Colored Player Names"] = "Renkli oyuncu adları";
                    t["Reset overlay position (drag it while this menu is open)"] = "Katman konumunu sıfırla (bu menü açıkken sürükleyin)";
                    t["Keybinds"] = "Tuş atamaları";
                    t["Toggle Menu Key:"] = "Menü tuşu:"; t["Press any key..."] = "Bir tuşa basın...";
                    t["Banner key:"] = "Banner tuşu:"; t["Overlay key:"] = "Katman tuşu:";
                    t["Protection Rules"] = "Koruma kuralları"; t["RPC Shield"] = "RPC Kalkanı";
                    t["Anti-Fling Guard"] = "Fırlatma koruması";
                    t["Opacity"] = "Opaklık"; t["Banner background"] = "Banner arka planı";
                    t["Banner text"] = "Banner metni"; t["Overlay background"] = "Katman arka planı";
                    t["Overlay text"] = "Katman metni"; t["Menu background"] = "Menü arka planı";
                    t["Box / bubble"] = "Kutu / balon";
                    t["Customize"] = "Özelleştir"; t["Corner Roundness: {0} px"] = "Köşe yuvarlaklığı: {0} px";
                    t["Color Picker: choose what to color"] = "Renk seçici: neyin renklendirileceğini seçin";
                    t["Editing: {0}"] = "Düzenlenen: {0}"; t["Press a key..."] = "Bir tuşa basın...";
                    t["None"] = "Yok"; t["Clear"] = "Temizle"; t["Reset"] = "Sıfırla";
                    t["Extra Detectors"] = "Ek dedektörler";
                    t["Enable Extra Detectors"] = "Ek dedektörleri etkinleştir";
                    t["Enable all"] = "Tümünü etkinleştir"; t["Disable all"] = "Tümünü devre dışı bırak";
                    t["Test banner"] = "Banner'ı test et";
                    t["Reset launcher position"] = "Başlatıcı konumunu sıfırla";
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "Başlatıcı kutusunu taşımak için sürükleyin; bu menü kapalıyken görünür.";
                    t["Show Launcher Button"] = "Başlatıcı düğmesini göster"; t["Launcher key:"] = "Başlatıcı tuşu:";
                    t["Original checks"] = "Orijinal kontroller";
                    t["Auto-Kick (Host)"] = "Otomatik atma (Host)";
                    t["Anti-Item Flooding (Host)"] = "Eşya seli engelleme (Host)";
                    t["Refresh"] = "Yenile"; t["● LIVE"] = "● CANLI"; t["● OFFLINE"] = "● ÇEVRİMDIŞI";
                    // The triple-space gaps are kept. 2, 0 and 8 give "Oyuncu 2   Bayrak 0   Olay
                    // 8".
                    t["Players {0}   Flags {1}   Events {2}"] = "Oyuncu {0}   Bayrak {1}   Olay {2}";
                    t["Remote sync: {0}/{1}"] = "Uzak senkron: {0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "Bağlı uzak oyuncu yok; yerel hareket ve iniş kontrolleri etkin.";
                    t["No players are being tracked yet."] = "Henüz takip edilen oyuncu yok.";
                    t["Not connected to Photon. Join a lobby to track players."] = "Photon'a bağlı değil. Oyuncuları takip etmek için bir lobiye katılın.";
                    t["If other players are present, wait for their character sync packets."] = "Başka oyuncular varsa karakter senkron paketlerini bekleyin.";
                    // "[HOST]" keeps the English word, while "[LOCAL]" and "[TRUSTED]" on the same
                    // line are translated.
                    t["[HOST]"] = "[HOST]"; t["[LOCAL]"] = "[YEREL]"; t["[TRUSTED]"] = "[GÜVENİLİR]";
                    t["Cheating"] = "Hile yapıyor"; t["High risk"] = "Yüksek risk"; t["Medium risk"] = "Orta risk";
                    t["Low risk"] = "Düşük risk"; t["Clean"] = "Temiz";
                    t["Untrust"] = "Güveni kaldır"; t["Trust"] = "Güven"; t["Unmute"] = "Sesi aç"; t["Mute"] = "Sustur";
                    t["Kick"] = "At"; t["Ban"] = "Yasakla";
                    t["Latest: {0}  +{1}  ·  {2}"] = "Son: {0}  +{1}  ·  {2}"; t["History ({0})"] = "Geçmiş ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "Güvenilir · şüphe puanlaması kapalı.";
                    t["Local player · movement and landing checks are monitored."] = "Yerel oyuncu · hareket ve iniş kontrolleri izleniyor.";
                    t["Waiting for remote movement data."] = "Uzak hareket verisi bekleniyor.";
                    t["No recent movement sync received."] = "Yakın zamanda hareket senkronu alınmadı.";
                    t["Movement sync active · no detections recorded."] = "Hareket senkronu etkin · tespit kaydedilmedi.";
                    t["…and {0} older event(s)"] = "…ve {0} eski olay";
                    // {1} moves to the very end: "1.0" and "F1" give "v1.0  ·  gizlemek için F1".
                    // The index still matches the second value passed in.
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  gizlemek için {1}";
                    t["Lobby Watch"] = "Lobi izleme"; t["Color & Settings"] = "Renk ve ayarlar";
                    t["Blacklist"] = "Kara liste"; t["Unblacklist"] = "Listeden çıkar";
                    t["Kick blacklisted players and mods (Host)"] = "Kara listedeki oyuncu ve modları at (Host)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "Oyuncuları yalnızca oda sahibi engelleyebilir; istemci olarak yalnızca uyarı alırsınız.";
                    t["Player blacklist ({0})"] = "Kara listedeki oyuncular ({0})"; t["Mod blacklist ({0})"] = "Kara listedeki modlar ({0})";
                    // The tab name "Lobi izleme" takes a Turkish suffix after an apostrophe ("Lobi
                    // izleme'de"). It matches the value given to "Lobby Watch" a few lines up, and
                    // "Kara liste" matches "Blacklist".
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "Henüz kara listede oyuncu yok. Lobi izleme'de bir oyuncunun Kara liste düğmesini kullanın.";
                    t["Remove"] = "Kaldır"; t["No blacklisted mods yet."] = "Henüz kara listede mod yok.";
                    t["Mod name:"] = "Mod adı:"; t["Add"] = "Ekle";
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "Kara listedeki modu olan oyuncu, modu taşıdığı sürece atılır. Modu kaldırınca tekrar katılabilir. Bir ad, onu içeren her modla eşleşir.";
                    t["Menu size: {0}%"] = "Menü boyutu: {0}%"; t["Reset overlay position"] = "Katmanı sıfırla";
                    t["Drag the overlay while this menu is open to move it."] = "Taşımak için bu menü açıkken katmanı sürükleyin.";
                    // Substituting 120 gives "Metin boyutu: 120%".
                    t["Text size: {0}%"] = "Metin boyutu: {0}%"; t["Language"] = "Dil"; t["Translations are machine-written; flag text and logs stay English."] = "Çeviriler makine çevirisidir; bayrak metinleri ve günlükler İngilizce kalır.";
                    t["Menu"] = "Menü"; t["Banner"] = "Banner"; t["Overlay"] = "Katman";
                    t["Menu boxes / bubbles"] = "Menü kutuları / balonları"; t["Banner title"] = "Banner başlığı";
                    t["Banner detail"] = "Banner ayrıntısı"; t["Banner accent bar"] = "Banner vurgu çubuğu";
                    t["Overlay names"] = "Katman adları"; t["Overlay accent line"] = "Katman vurgu çizgisi";
                    t["background"] = "arka plan"; t["boxes / bubbles"] = "kutular / balonlar"; t["title"] = "başlık"; t["detail"] = "ayrıntı";
                    t["accent bar"] = "vurgu çubuğu"; t["names"] = "adlar"; t["accent line"] = "vurgu çizgisi";

                    // Turkish strength words; "Medium" becomes "Orta", kept apart from "Orta risk"
                    // given earlier to "Medium risk".
                    t["Proof"] = "Kanıt"; t["Strong"] = "Güçlü"; t["Medium"] = "Orta"; t["Weak"] = "Zayıf";
                    // "Velocity" here and "Speed" further down both become "Hız", so the two
                    // English labels share one Turkish word.
                    t["Item Flood"] = "Eşya seli"; t["Airborne"] = "Havada"; t["Velocity"] = "Hız";
                    t["Teleport (original)"] = "Işınlanma (orijinal)"; t["Landing / Fall"] = "İniş / düşüş";
                    t["Puppeteer"] = "Kuklacı"; t["Force spam"] = "Zorla spam"; t["Foreign revive"] = "Yabancı canlandırma";
                    t["Self-warp"] = "Kendini ışınlama"; t["Item from nothing"] = "Yoktan eşya"; t["Flight"] = "Uçuş";
                    t["Noclip"] = "Noclip"; t["Endless stamina"] = "Sınırsız dayanıklılık"; t["Teleport"] = "Işınlanma";
                    t["No hunger"] = "Açlık yok"; t["Speed"] = "Hız"; t["Impossible landing"] = "İmkânsız iniş";
                    // "Earrape" stays in English in the Turkish value.
                    t["Replayed clip"] = "Tekrar çalınan klip"; t["Earrape"] = "Earrape"; t["Not speech"] = "Konuşma değil";
                    t["Nonstop audio"] = "Kesintisiz ses"; t["Kick without being host"] = "Host olmadan atma";
                    t["Timer change without being host"] = "Host olmadan zamanlayıcı değişikliği"; t["Immune to cold/heat"] = "Soğuk/sıcağa bağışık";
                    t["Super jump"] = "Süper zıplama"; t["Spawn request to host"] = "Host'a spawn isteği"; t["Impossible item"] = "İmkânsız eşya";
                    t["Out-of-biome item"] = "Biyom dışı eşya"; t["Unnatural item"] = "Doğal olmayan eşya";
                    t["Item flood"] = "Eşya seli"; t["Forced mute"] = "Zorla susturma"; t["Forced run end"] = "Zorla koşu sonu";
                    t["Fling"] = "Fırlatma"; t["Ignored a kick"] = "Atılmayı yok saydı"; t["Impossible push"] = "İmkânsız itme";
                    t["Walking on air"] = "Havada yürüme"; t["Defying gravity"] = "Yerçekimine meydan okuma";
                    // Ends the Turkish case.
                    break;
                // Arabic, code "ar". The values are stored as ordinary C# string literals in
                // logical character order. Latin names such as BepInEx, Photon and RPC, and the
                // placeholders, sit inside the Arabic text.
                case "ar":
                    t["Mods"] = "الإضافات";
                    // Substituting 12 gives "12 مثبّتة (القائمة الدقيقة من BepInEx)". In logical
                    // order the placeholder comes first, as in the English key.
                    t["{0} installed (exact list from BepInEx)"] = "{0} مثبّتة (القائمة الدقيقة من BepInEx)";
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "{0} إضافة، شاركها BadScoutWatcher الخاص بهم";
                    // The conjunction "و" is joined directly to {1} with no space, so substituting
                    // 3 and 2 gives "تم تحديد 3، و2 إشارة غير معروفة".
                    t["{0} identified, {1} unidentified signal(s)"] = "تم تحديد {0}، و{1} إشارة غير معروفة";
                    t["The plugin list has not been read yet."] = "لم تتم قراءة قائمة الإضافات بعد.";
                    t["No mod signals seen from this player yet."] = "لم تُرصد أي إشارات إضافات من هذا اللاعب بعد.";
                    t["+ {0} more (their list was too long to share in full)"] = "+ {0} أخرى (القائمة طويلة جدًا لمشاركتها كاملة)";
                    t["Not in their shared list (but seen sending data)"] = "غير موجودة في قائمتهم (لكن رُصد إرسالها بيانات)";
                    t["Unidentified signals"] = "إشارات غير معروفة";
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "القائمة المشتركة هي ما تُبلغ عنه إضافة اللاعب نفسه. يمكن تعديلها، لذا اعتبرها مجرد إقرار.";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "لا يمكن رؤية سوى الإضافات التي ترسل بيانات الشبكة. اطلب من اللاعب تشغيل BadScoutWatcher للحصول على قائمة دقيقة.";
                    // Arabic translates the bare "HOST" key to "المضيف", and the bracketed key
                    // further down gets the same word inside brackets.
                    t["Unknown Scout"] = "كشّاف مجهول"; t["No other players"] = "لا يوجد لاعبون آخرون"; t["HOST"] = "المضيف";
                    t["TRUSTED"] = "موثوق"; t["+{0} more"] = "+{0} أخرى";
                    t["Coloring / saturation: {0}"] = "التلوين / التشبع: {0}"; t["Black / white: {0}"] = "أسود / أبيض: {0}";
                    // "Hex:" is left unchanged in the Arabic value, while "Apply" on the same line
                    // is translated.
                    t["Hex:"] = "Hex:"; t["Apply"] = "تطبيق";
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "أدخل رمز RGB سداسي مكوّن من 6 خانات، مثل #B51A68.";
                    t["Reset {0} to default"] = "إعادة {0} إلى الافتراضي";
                    t["General"] = "عام"; t["Open on Startup"] = "فتح عند بدء التشغيل";
                    t["Show Warning Banner"] = "إظهار شريط التحذير";
                    t["Show Player Overlay"] = "إظهار طبقة اللاعبين";
                    t["Colored Player Names"] = "أسماء اللاعبين الملوّنة";
                    t["Reset overlay position (drag it while this menu is open)"] = "إعادة موضع الطبقة (اسحبها أثناء فتح هذه القائمة)";
                    t["Keybinds"] = "اختصارات لوحة المفاتيح";
                    t["Toggle Menu Key:"] = "مفتاح القائمة:"; t["Press any key..."] = "اضغط أي مفتاح...";
                    t["Banner key:"] = "مفتاح الشريط:"; t["Overlay key:"] = "مفتاح الطبقة:";
                    t["Protection Rules"] = "قواعد الحماية"; t["RPC Shield"] = "درع RPC";
                    t["Anti-Fling Guard"] = "حماية مكافحة القذف";
                    t["Opacity"] = "الشفافية"; t["Banner background"] = "خلفية الشريط";
                    t["Banner text"] = "نص الشريط"; t["Overlay background"] = "خلفية الطبقة";
                    t["Overlay text"] = "نص الطبقة"; t["Menu background"] = "خلفية القائمة";
                    t["Box / bubble"] = "مربع / فقاعة";
                    // The "px" unit stays in Latin letters after {0}: 8 yields "استدارة الزوايا: 8
                    // px".
                    t["Customize"] = "تخصيص"; t["Corner Roundness: {0} px"] = "استدارة الزوايا: {0} px";
                    t["Color Picker: choose what to color"] = "منتقي الألوان: اختر ما تريد تلوينه";
                    t["Editing: {0}"] = "قيد التعديل: {0}"; t["Press a key..."] = "اضغط مفتاحًا...";
                    t["None"] = "لا شيء"; t["Clear"] = "مسح"; t["Reset"] = "إعادة";
                    t["Extra Detectors"] = "كواشف إضافية";
                    t["Enable Extra Detectors"] = "تفعيل الكواشف الإضافية";
                    t["Enable all"] = "تفعيل الكل"; t["Disable all"] = "تعطيل الكل";
                    t["Test banner"] = "اختبار الشريط";
                    t["Reset launcher position"] = "إعادة ضبط موضع زر التشغيل";
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "اسحب مربع التشغيل لتحريكه؛ يظهر عندما تكون هذه القائمة مغلقة.";
                    t["Show Launcher Button"] = "إظهار زر التشغيل"; t["Launcher key:"] = "مفتاح زر التشغيل:";
                    t["Original checks"] = "الفحوصات الأصلية";
                    t["Auto-Kick (Host)"] = "طرد تلقائي (المضيف)";
                    t["Anti-Item Flooding (Host)"] = "منع إغراق العناصر (المضيف)";
                    t["Refresh"] = "تحديث"; t["● LIVE"] = "● متصل"; t["● OFFLINE"] = "● غير متصل";
                    // The triple-space gaps between the three counters survive in the Arabic
                    // value.
                    t["Players {0}   Flags {1}   Events {2}"] = "اللاعبون {0}   التنبيهات {1}   الأحداث {2}";
                    t["Remote sync: {0}/{1}"] = "المزامنة عن بُعد: {0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "لا يوجد لاعبون عن بُعد متصلون؛ فحوصات الحركة والهبوط المحلية نشطة.";
                    t["No players are being tracked yet."] = "لا يتم تتبع أي لاعب بعد.";
                    t["Not connected to Photon. Join a lobby to track players."] = "غير متصل بـ Photon. انضم إلى غرفة لتتبع اللاعبين.";
                    t["If other players are present, wait for their character sync packets."] = "إذا كان هناك لاعبون آخرون، فانتظر حزم مزامنة شخصياتهم.";
                    t["[HOST]"] = "[المضيف]"; t["[LOCAL]"] = "[محلي]"; t["[TRUSTED]"] = "[موثوق]";
                    t["Cheating"] = "غش"; t["High risk"] = "خطر مرتفع"; t["Medium risk"] = "خطر متوسط";
                    t["Low risk"] = "خطر منخفض"; t["Clean"] = "نظيف";
                    t["Untrust"] = "إلغاء الثقة"; t["Trust"] = "ثقة"; t["Unmute"] = "إلغاء الكتم"; t["Mute"] = "كتم";
                    t["Kick"] = "طرد"; t["Ban"] = "حظر";
                    t["Latest: {0}  +{1}  ·  {2}"] = "الأحدث: {0}  +{1}  ·  {2}"; t["History ({0})"] = "السجل ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "موثوق · تم تعطيل تقييم الاشتباه.";
                    t["Local player · movement and landing checks are monitored."] = "لاعب محلي · يتم رصد فحوصات الحركة والهبوط.";
                    t["Waiting for remote movement data."] = "في انتظار بيانات الحركة عن بُعد.";
                    t["No recent movement sync received."] = "لم تُستلم مزامنة حركة حديثة.";
                    t["Movement sync active · no detections recorded."] = "مزامنة الحركة نشطة · لم تُسجَّل أي عمليات رصد.";
                    // The value places {0} after the conjunction "و" with no space, and covers
                    // singular and plural in parentheses, "حدث(أحداث)".
                    t["…and {0} older event(s)"] = "…و{0} حدث(أحداث) أقدم";
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} للإخفاء";
                    t["Lobby Watch"] = "مراقبة الغرفة"; t["Color & Settings"] = "اللون والإعدادات";
                    t["Blacklist"] = "القائمة السوداء"; t["Unblacklist"] = "إزالة من القائمة";
                    t["Kick blacklisted players and mods (Host)"] = "طرد اللاعبين والإضافات في القائمة السوداء (المضيف)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "المضيف وحده يستطيع منع اللاعبين؛ وكعميل تحصل على تحذير فقط.";
                    t["Player blacklist ({0})"] = "اللاعبون في القائمة السوداء ({0})"; t["Mod blacklist ({0})"] = "الإضافات في القائمة السوداء ({0})";
                    // The sentence names "القائمة السوداء" and "مراقبة الغرفة", the values given
                    // to "Blacklist" and "Lobby Watch" a few lines up. Changing either tab name
                    // means editing this sentence too.
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "لا يوجد لاعبون في القائمة السوداء بعد. استخدم زر القائمة السوداء على لاعب في مراقبة الغرفة.";
                    t["Remove"] = "إزالة"; t["No blacklisted mods yet."] = "لا توجد إضافات في القائمة السوداء بعد.";
                    t["Mod name:"] = "اسم الإضافة:"; t["Add"] = "إضافة";
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "اللاعب الذي لديه إضافة في القائمة السوداء يُطرد ما دامت لديه. وعند إزالتها يمكنه الانضمام مجددًا. يطابق الاسم أي إضافة يحتوي اسمها عليه.";
                    t["Menu size: {0}%"] = "حجم القائمة: {0}%"; t["Reset overlay position"] = "إعادة موضع الطبقة";
                    t["Drag the overlay while this menu is open to move it."] = "اسحب الطبقة أثناء فتح هذه القائمة لتحريكها.";
                    // Substituting 100 gives "حجم النص: 100%", with the percent sign after the
                    // number as in the key.
                    t["Text size: {0}%"] = "حجم النص: {0}%"; t["Language"] = "اللغة"; t["Translations are machine-written; flag text and logs stay English."] = "الترجمات آلية؛ تبقى نصوص التنبيهات والسجلات بالإنجليزية.";
                    t["Menu"] = "القائمة"; t["Banner"] = "الشريط"; t["Overlay"] = "الطبقة";
                    t["Menu boxes / bubbles"] = "مربعات / فقاعات القائمة"; t["Banner title"] = "عنوان الشريط";
                    t["Banner detail"] = "تفاصيل الشريط"; t["Banner accent bar"] = "شريط تمييز الشريط";
                    t["Overlay names"] = "أسماء الطبقة"; t["Overlay accent line"] = "خط تمييز الطبقة";
                    t["background"] = "الخلفية"; t["boxes / bubbles"] = "مربعات / فقاعات"; t["title"] = "العنوان"; t["detail"] = "التفاصيل";
                    t["accent bar"] = "شريط التمييز"; t["names"] = "الأسماء"; t["accent line"] = "خط التمييز";

                    t["Proof"] = "دليل"; t["Strong"] = "قوي"; t["Medium"] = "متوسط"; t["Weak"] = "ضعيف";
                    t["Item Flood"] = "إغراق العناصر"; t["Airborne"] = "في الهواء"; t["Velocity"] = "السرعة";
                    t["Teleport (original)"] = "انتقال آني (الأصلي)"; t["Landing / Fall"] = "الهبوط / السقوط";
                    t["Puppeteer"] = "محرّك الدمى"; t["Force spam"] = "سبام إجباري"; t["Foreign revive"] = "إنعاش غريب";
                    t["Self-warp"] = "انتقال ذاتي"; t["Item from nothing"] = "عنصر من العدم"; t["Flight"] = "طيران";
                    // Arabic replaces "Noclip" with a descriptive phrase instead of keeping the
                    // English word.
                    t["Noclip"] = "اختراق الجدران"; t["Endless stamina"] = "تحمّل لا نهائي"; t["Teleport"] = "انتقال آني";
                    t["No hunger"] = "بلا جوع"; t["Speed"] = "السرعة"; t["Impossible landing"] = "هبوط مستحيل";
                    t["Replayed clip"] = "مقطع معاد تشغيله"; t["Earrape"] = "صوت مزعج"; t["Not speech"] = "ليس كلامًا";
                    t["Nonstop audio"] = "صوت متواصل"; t["Kick without being host"] = "طرد دون أن يكون مضيفًا";
                    t["Timer change without being host"] = "تغيير المؤقت دون أن يكون مضيفًا"; t["Immune to cold/heat"] = "محصّن من البرد/الحر";
                    t["Super jump"] = "قفزة خارقة"; t["Spawn request to host"] = "طلب توليد إلى المضيف"; t["Impossible item"] = "عنصر مستحيل";
                    t["Out-of-biome item"] = "عنصر خارج البيئة"; t["Unnatural item"] = "عنصر غير طبيعي";
                    t["Item flood"] = "إغراق العناصر"; t["Forced mute"] = "كتم إجباري"; t["Forced run end"] = "إنهاء الجولة قسرًا";
                    t["Fling"] = "قذف"; t["Ignored a kick"] = "تجاهل الطرد"; t["Impossible push"] = "دفع مستحيل";
                    t["Walking on air"] = "المشي في الهواء"; t["Defying gravity"] = "تحدّي الجاذبية";
                    // Ends the Arabic case.
                    break;
                // Chinese in simplified characters, code "zh". Several values place a counter word
                // after the placeholder. Some values of this case also use full-width punctuation,
                // which changes the values only and not the keys.
                case "zh":
                    t["Mods"] = "模组";
                    // The number sits between a verb and the counter "个": substituting 12 gives
                    // "已安装 12 个(来自 BepInEx 的准确列表)".
                    t["{0} installed (exact list from BepInEx)"] = "已安装 {0} 个(来自 BepInEx 的准确列表)";
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "{0} 个模组,由对方的 BadScoutWatcher 共享";
                    t["{0} identified, {1} unidentified signal(s)"] = "已识别 {0} 个,未识别信号 {1} 个";
                    t["The plugin list has not been read yet."] = "尚未读取插件列表。";
                    t["No mod signals seen from this player yet."] = "尚未发现该玩家的模组信号。";
                    // The leading "+" of the key is dropped in the value. Substituting 4 gives "另有
                    // 4 个(列表太长,无法完整共享)".
                    t["+ {0} more (their list was too long to share in full)"] = "另有 {0} 个(列表太长,无法完整共享)";
                    t["Not in their shared list (but seen sending data)"] = "不在其共享列表中(但检测到其发送数据)";
                    t["Unidentified signals"] = "未识别的信号";
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "共享列表是玩家自己的模组所报告的内容。它可以被修改,请仅视为玩家的自我声明。";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "只能看到会发送网络数据的模组。请让该玩家运行 BadScoutWatcher 以获得准确列表。";
                    t["Unknown Scout"] = "未知童子军"; t["No other players"] = "没有其他玩家"; t["HOST"] = "房主";
                    // The compact "+{0} more" key gets exactly "另有 {0} 个", the same text that
                    // opens the longer value above. Two different keys can therefore render
                    // identically in Chinese.
                    t["TRUSTED"] = "信任"; t["+{0} more"] = "另有 {0} 个";
                    t["Coloring / saturation: {0}"] = "着色 / 饱和度:{0}"; t["Black / white: {0}"] = "黑 / 白:{0}";
                    t["Hex:"] = "十六进制:"; t["Apply"] = "应用";
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "输入 6 位 RGB 十六进制代码,例如 #B51A68。";
                    // The placeholder sits inside the value with no spaces around it. Substituting
                    // a label gives "将<label>恢复默认".
                    t["Reset {0} to default"] = "将{0}恢复默认";
                    t["General"] = "常规"; t["Open on Startup"] = "启动时打开";
                    t["Show Warning Banner"] = "显示警告横幅";
                    t["Show Player Overlay"] = "显示玩家浮层";
                    t["Colored Player Names"] = "彩色玩家名称";
                    t["Reset overlay position (drag it while this menu is open)"] = "重置浮层位置(菜单打开时可拖动浮层)";
                    t["Keybinds"] = "按键设置";
                    t["Toggle Menu Key:"] = "菜单键:"; t["Press any key..."] = "请按任意键...";
                    t["Banner key:"] = "横幅键:"; t["Overlay key:"] = "浮层键:";
                    t["Protection Rules"] = "防护规则"; t["RPC Shield"] = "RPC 护盾";
                    t["Anti-Fling Guard"] = "防甩飞保护";
                    t["Opacity"] = "不透明度"; t["Banner background"] = "横幅背景";
                    t["Banner text"] = "横幅文字"; t["Overlay background"] = "浮层背景";
                    t["Overlay text"] = "浮层文字"; t["Menu background"] = "菜单背景";
                    t["Box / bubble"] = "方框 / 气泡";
                    t["Customize"] = "自定义"; t["Corner Roundness: {0} px"] = "圆角:{0} px";
                    t["Color Picker: choose what to color"] = "取色器:选择要着色的项目";
                    t["Editing: {0}"] = "正在编辑:{0}"; t["Press a key..."] = "请按键...";
                    t["None"] = "无"; t["Clear"] = "清除"; t["Reset"] = "重置";
                    t["Extra Detectors"] = "额外检测器";
                    t["Enable Extra Detectors"] = "启用额外检测器";
                    t["Enable all"] = "全部启用"; t["Disable all"] = "全部禁用";
                    t["Test banner"] = "测试横幅";
                    t["Reset launcher position"] = "重置启动按钮位置";
                    // This value uses the full-width semicolon "；", and the next line's value uses
                    // a full-width colon "："; the English keys keep their ASCII punctuation, which
                    // is what lookups must match.
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "拖动启动按钮即可移动；此菜单关闭时会显示该按钮。";
                    t["Show Launcher Button"] = "显示启动按钮"; t["Launcher key:"] = "启动按钮快捷键：";
                    t["Original checks"] = "原始检测";
                    t["Auto-Kick (Host)"] = "自动踢出(房主)";
                    t["Anti-Item Flooding (Host)"] = "防物品刷屏(房主)";
                    t["Refresh"] = "刷新"; t["● LIVE"] = "● 在线"; t["● OFFLINE"] = "● 离线";
                    // Counters follow their labels with the same triple-space gaps: 2, 1 and 9
                    // give "玩家 2   标记 1   事件 9".
                    t["Players {0}   Flags {1}   Events {2}"] = "玩家 {0}   标记 {1}   事件 {2}";
                    t["Remote sync: {0}/{1}"] = "远程同步:{0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "没有连接的远程玩家;本地移动和落地检测已启用。";
                    t["No players are being tracked yet."] = "尚未追踪任何玩家。";
                    t["Not connected to Photon. Join a lobby to track players."] = "未连接到 Photon。加入大厅后即可追踪玩家。";
                    t["If other players are present, wait for their character sync packets."] = "如果有其他玩家,请等待他们的角色同步数据包。";
                    // "[HOST]", "[LOCAL]" and "[TRUSTED]" keep their brackets; "[TRUSTED]" and the
                    // later "Trust" button both use "信任".
                    t["[HOST]"] = "[房主]"; t["[LOCAL]"] = "[本地]"; t["[TRUSTED]"] = "[信任]";
                    t["Cheating"] = "作弊"; t["High risk"] = "高风险"; t["Medium risk"] = "中风险";
                    t["Low risk"] = "低风险"; t["Clean"] = "正常";
                    t["Untrust"] = "取消信任"; t["Trust"] = "信任"; t["Unmute"] = "取消静音"; t["Mute"] = "静音";
                    t["Kick"] = "踢出"; t["Ban"] = "封禁";
                    t["Latest: {0}  +{1}  ·  {2}"] = "最新:{0}  +{1}  ·  {2}"; t["History ({0})"] = "历史 ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "已信任 · 不计算嫌疑分数。";
                    t["Local player · movement and landing checks are monitored."] = "本地玩家 · 正在监控移动和落地检测。";
                    t["Waiting for remote movement data."] = "正在等待远程移动数据。";
                    t["No recent movement sync received."] = "最近未收到移动同步数据。";
                    t["Movement sync active · no detections recorded."] = "移动同步正常 · 未记录到检测。";
                    t["…and {0} older event(s)"] = "…以及 {0} 个更早的事件";
                    // {1} moves inside a verb phrase: "1.0" and "F1" give "v1.0  ·  按 F1 隐藏".
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  按 {1} 隐藏";
                    t["Lobby Watch"] = "大厅监控"; t["Color & Settings"] = "颜色与设置";
                    t["Blacklist"] = "黑名单"; t["Unblacklist"] = "移出黑名单";
                    t["Kick blacklisted players and mods (Host)"] = "踢出黑名单中的玩家和模组(房主)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "只有房主能阻止玩家进入;作为客户端只会收到警告。";
                    t["Player blacklist ({0})"] = "玩家黑名单 ({0})"; t["Mod blacklist ({0})"] = "模组黑名单 ({0})";
                    // The sentence quotes "黑名单" in curly quotation marks. This matches the value
                    // given to "Blacklist" a few lines up, and "大厅监控" matches "Lobby Watch".
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "暂无黑名单玩家。请在大厅监控中使用玩家旁的“黑名单”按钮。";
                    t["Remove"] = "移除"; t["No blacklisted mods yet."] = "暂无黑名单模组。";
                    t["Mod name:"] = "模组名称:"; t["Add"] = "添加";
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "拥有黑名单模组的玩家在持有该模组期间会被踢出;移除后可再次加入。名称会匹配所有包含它的模组。";
                    t["Menu size: {0}%"] = "菜单大小:{0}%"; t["Reset overlay position"] = "重置浮层位置";
                    t["Drag the overlay while this menu is open to move it."] = "菜单打开时拖动浮层即可移动。";
                    // Substituting 100 yields "文字大小:100%".
                    t["Text size: {0}%"] = "文字大小:{0}%"; t["Language"] = "语言"; t["Translations are machine-written; flag text and logs stay English."] = "翻译为机器翻译;标记文本和日志仍为英文。";
                    t["Menu"] = "菜单"; t["Banner"] = "横幅"; t["Overlay"] = "浮层";
                    t["Menu boxes / bubbles"] = "菜单方框 / 气泡"; t["Banner title"] = "横幅标题";
                    t["Banner detail"] = "横幅详情"; t["Banner accent bar"] = "横幅强调条";
                    t["Overlay names"] = "浮层名称"; t["Overlay accent line"] = "浮层强调线";
                    t["background"] = "背景"; t["boxes / bubbles"] = "方框 / 气泡"; t["title"] = "标题"; t["detail"] = "详情";
                    t["accent bar"] = "强调条"; t["names"] = "名称"; t["accent line"] = "强调线";

                    // Single-character strength words begin the Chinese detection group; "Medium"
                    // is "中", separate from "中风险" given earlier to "Medium risk".
                    t["Proof"] = "确凿"; t["Strong"] = "强"; t["Medium"] = "中"; t["Weak"] = "弱";
                    t["Item Flood"] = "物品刷屏"; t["Airborne"] = "滞空"; t["Velocity"] = "速度";
                    t["Teleport (original)"] = "传送(原始)"; t["Landing / Fall"] = "落地 / 坠落";
                    t["Puppeteer"] = "操纵者"; t["Force spam"] = "强制刷屏"; t["Foreign revive"] = "异常复活";
                    t["Self-warp"] = "自我传送"; t["Item from nothing"] = "凭空物品"; t["Flight"] = "飞行";
                    // Chinese replaces "Noclip" with "穿墙", and "Velocity" and "Speed" both read
                    // "速度".
                    t["Noclip"] = "穿墙"; t["Endless stamina"] = "无限体力"; t["Teleport"] = "传送";
                    t["No hunger"] = "无饥饿"; t["Speed"] = "速度"; t["Impossible landing"] = "不可能的落地";
                    t["Replayed clip"] = "回放片段"; t["Earrape"] = "爆音"; t["Not speech"] = "非语音";
                    t["Nonstop audio"] = "持续音频"; t["Kick without being host"] = "非房主踢人";
                    t["Timer change without being host"] = "非房主修改计时器"; t["Immune to cold/heat"] = "免疫冷热";
                    t["Super jump"] = "超级跳跃"; t["Spawn request to host"] = "向房主请求生成"; t["Impossible item"] = "不可能的物品";
                    t["Out-of-biome item"] = "非本区域物品"; t["Unnatural item"] = "非自然物品";
                    t["Item flood"] = "物品刷屏"; t["Forced mute"] = "强制静音"; t["Forced run end"] = "强制结束本局";
                    t["Fling"] = "甩飞"; t["Ignored a kick"] = "无视踢出"; t["Impossible push"] = "不可能的推力";
                    t["Walking on air"] = "空中行走"; t["Defying gravity"] = "无视重力";
                    // Ends the Chinese case.
                    break;
                // Japanese, code "ja". Values in this case use different counter words after
                // numbers depending on what is counted.
                case "ja":
                    // "Mods" becomes "MOD" in upper-case Latin letters, the same form used in the
                    // other mod-related values of this case.
                    t["Mods"] = "MOD";
                    t["{0} installed (exact list from BepInEx)"] = "{0} 個インストール済み(BepInEx の正確なリスト)";
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "{0} 個の MOD(相手の BadScoutWatcher が共有)";
                    t["{0} identified, {1} unidentified signal(s)"] = "{0} 個を特定、不明なシグナル {1} 件";
                    t["The plugin list has not been read yet."] = "プラグイン一覧はまだ読み込まれていません。";
                    t["No mod signals seen from this player yet."] = "このプレイヤーの MOD シグナルはまだ確認されていません。";
                    // The counter "個" (things) follows the number: 4 gives "ほか 4
                    // 個(リストが長すぎて全部は共有できませんでした)".
                    t["+ {0} more (their list was too long to share in full)"] = "ほか {0} 個(リストが長すぎて全部は共有できませんでした)";
                    t["Not in their shared list (but seen sending data)"] = "共有リストにない(ただしデータ送信を確認)";
                    t["Unidentified signals"] = "不明なシグナル";
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "共有リストはプレイヤー自身の MOD が報告した内容です。編集できるため、自己申告として扱ってください。";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "ネットワークデータを送信する MOD のみ確認できます。正確なリストはプレイヤーに BadScoutWatcher を使ってもらってください。";
                    t["Unknown Scout"] = "不明なスカウト"; t["No other players"] = "他のプレイヤーなし"; t["HOST"] = "ホスト";
                    // The compact "+{0} more" key uses the counter "人" (people) instead: 2 gives
                    // "他 2 人". The two "more" keys are translated as counting different things.
                    t["TRUSTED"] = "信頼済み"; t["+{0} more"] = "他 {0} 人";
                    t["Coloring / saturation: {0}"] = "色づけ / 彩度:{0}"; t["Black / white: {0}"] = "黒 / 白:{0}";
                    t["Hex:"] = "16進数:"; t["Apply"] = "適用";
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "6 桁の RGB 16進コードを入力してください(例:#B51A68)。";
                    // The placeholder moves to the front, followed by the object particle: a label
                    // gives "<label>を初期値に戻す".
                    t["Reset {0} to default"] = "{0}を初期値に戻す";
                    t["General"] = "一般"; t["Open on Startup"] = "起動時に開く";
                    t["Show Warning Banner"] = "警告バナーを表示";
                    t["Show Player Overlay"] = "プレイヤーオーバーレイを表示";
                    t["Colored Player Names"] = "プレイヤー名をカラー表示";
                    t["Reset overlay position (drag it while this menu is open)"] = "オーバーレイ位置をリセット(メニューを開いたままドラッグ)";
                    t["Keybinds"] = "キー設定";
                    t["Toggle Menu Key:"] = "メニューキー:"; t["Press any key..."] = "任意のキーを押してください...";
                    t["Banner key:"] = "バナーキー:"; t["Overlay key:"] = "オーバーレイキー:";
                    t["Protection Rules"] = "保護ルール"; t["RPC Shield"] = "RPC シールド";
                    t["Anti-Fling Guard"] = "フリング防止ガード";
                    t["Opacity"] = "不透明度"; t["Banner background"] = "バナー背景";
                    t["Banner text"] = "バナー文字"; t["Overlay background"] = "オーバーレイ背景";
                    t["Overlay text"] = "オーバーレイ文字"; t["Menu background"] = "メニュー背景";
                    t["Box / bubble"] = "ボックス / 吹き出し";
                    t["Customize"] = "カスタマイズ"; t["Corner Roundness: {0} px"] = "角の丸み:{0} px";
                    t["Color Picker: choose what to color"] = "カラーピッカー:色を変える対象を選択";
                    t["Editing: {0}"] = "編集中:{0}"; t["Press a key..."] = "キーを押してください...";
                    t["None"] = "なし"; t["Clear"] = "クリア"; t["Reset"] = "リセット";
                    t["Extra Detectors"] = "追加検出器";
                    t["Enable Extra Detectors"] = "追加検出器を有効にする";
                    t["Enable all"] = "すべて有効"; t["Disable all"] = "すべて無効";
                    t["Test banner"] = "バナーをテスト";
                    t["Reset launcher position"] = "ランチャーの位置をリセット";
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "ランチャーボックスをドラッグして移動できます。このメニューを閉じている間に表示されます。";
                    t["Show Launcher Button"] = "ランチャーボタンを表示"; t["Launcher key:"] = "ランチャーキー:";
                    t["Original checks"] = "オリジナルのチェック";
                    t["Auto-Kick (Host)"] = "自動キック(ホスト)";
                    t["Anti-Item Flooding (Host)"] = "アイテム大量生成防止(ホスト)";
                    t["Refresh"] = "更新"; t["● LIVE"] = "● 接続中"; t["● OFFLINE"] = "● オフライン";
                    t["Players {0}   Flags {1}   Events {2}"] = "プレイヤー {0}   フラグ {1}   イベント {2}";
                    // Substituting 1 and 3 gives "リモート同期:1/3".
                    t["Remote sync: {0}/{1}"] = "リモート同期:{0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "リモートプレイヤーは接続されていません。ローカルの移動・着地チェックが有効です。";
                    t["No players are being tracked yet."] = "まだ追跡中のプレイヤーはいません。";
                    t["Not connected to Photon. Join a lobby to track players."] = "Photon に接続されていません。ロビーに参加するとプレイヤーを追跡できます。";
                    t["If other players are present, wait for their character sync packets."] = "他のプレイヤーがいる場合は、キャラクター同期パケットをお待ちください。";
                    t["[HOST]"] = "[ホスト]"; t["[LOCAL]"] = "[ローカル]"; t["[TRUSTED]"] = "[信頼済み]";
                    t["Cheating"] = "チート"; t["High risk"] = "高リスク"; t["Medium risk"] = "中リスク";
                    t["Low risk"] = "低リスク"; t["Clean"] = "問題なし";
                    t["Untrust"] = "信頼解除"; t["Trust"] = "信頼"; t["Unmute"] = "ミュート解除"; t["Mute"] = "ミュート";
                    t["Kick"] = "キック"; t["Ban"] = "追放";
                    t["Latest: {0}  +{1}  ·  {2}"] = "最新:{0}  +{1}  ·  {2}"; t["History ({0})"] = "履歴 ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "信頼済み · 疑惑スコアは無効です。";
                    t["Local player · movement and landing checks are monitored."] = "ローカルプレイヤー · 移動・着地チェックを監視中。";
                    t["Waiting for remote movement data."] = "リモートの移動データを待機中。";
                    t["No recent movement sync received."] = "最近の移動同期を受信していません。";
                    t["Movement sync active · no detections recorded."] = "移動同期は有効 · 検出は記録されていません。";
                    // {0} comes after the noun phrase, followed by the counter "件": 6 gives
                    // "…ほか古いイベント 6 件".
                    t["…and {0} older event(s)"] = "…ほか古いイベント {0} 件";
                    // {1} stays second but is followed by the particle "で": "1.0" and "F1" give
                    // "v1.0  ·  F1 で非表示".
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} で非表示";
                    t["Lobby Watch"] = "ロビー監視"; t["Color & Settings"] = "色と設定";
                    // "Unblacklist" is shortened to "解除" (release), so the button text no longer
                    // contains the blacklist word used on the same line.
                    t["Blacklist"] = "ブラックリスト"; t["Unblacklist"] = "解除";
                    t["Kick blacklisted players and mods (Host)"] = "ブラックリストのプレイヤーとMODをキック(ホスト)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "プレイヤーを締め出せるのはホストだけです。クライアントでは警告のみ表示されます。";
                    t["Player blacklist ({0})"] = "プレイヤーのブラックリスト ({0})"; t["Mod blacklist ({0})"] = "MODのブラックリスト ({0})";
                    // The sentence names "ロビー監視" and "ブラックリスト" in corner brackets, matching the
                    // values given to "Lobby Watch" and "Blacklist" a few lines up.
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "ブラックリストのプレイヤーはまだいません。ロビー監視でプレイヤーの「ブラックリスト」ボタンを使ってください。";
                    t["Remove"] = "削除"; t["No blacklisted mods yet."] = "ブラックリストのMODはまだありません。";
                    t["Mod name:"] = "MOD名:"; t["Add"] = "追加";
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "ブラックリストのMODを持つプレイヤーは、持っている間キックされます。外せば再び参加できます。名前は、それを含むすべてのMODに一致します。";
                    t["Menu size: {0}%"] = "メニューサイズ:{0}%"; t["Reset overlay position"] = "オーバーレイ位置をリセット";
                    t["Drag the overlay while this menu is open to move it."] = "メニューを開いたままオーバーレイをドラッグして移動します。";
                    // Substituting 100 gives "文字サイズ:100%".
                    t["Text size: {0}%"] = "文字サイズ:{0}%"; t["Language"] = "言語"; t["Translations are machine-written; flag text and logs stay English."] = "翻訳は機械翻訳です。フラグ文言とログは英語のままです。";
                    t["Menu"] = "メニュー"; t["Banner"] = "バナー"; t["Overlay"] = "オーバーレイ";
                    t["Menu boxes / bubbles"] = "メニューのボックス / 吹き出し"; t["Banner title"] = "バナータイトル";
                    t["Banner detail"] = "バナー詳細"; t["Banner accent bar"] = "バナーのアクセントバー";
                    t["Overlay names"] = "オーバーレイの名前"; t["Overlay accent line"] = "オーバーレイのアクセントライン";
                    t["background"] = "背景"; t["boxes / bubbles"] = "ボックス / 吹き出し"; t["title"] = "タイトル"; t["detail"] = "詳細";
                    t["accent bar"] = "アクセントバー"; t["names"] = "名前"; t["accent line"] = "アクセントライン";

                    // Single-character strength words begin the Japanese detection group;
                    // "Velocity" and "Speed" get different words here, "速度" and "スピード".
                    t["Proof"] = "証拠"; t["Strong"] = "強"; t["Medium"] = "中"; t["Weak"] = "弱";
                    t["Item Flood"] = "アイテム大量生成"; t["Airborne"] = "空中"; t["Velocity"] = "速度";
                    t["Teleport (original)"] = "テレポート(オリジナル)"; t["Landing / Fall"] = "着地 / 落下";
                    t["Puppeteer"] = "人形遣い"; t["Force spam"] = "強制スパム"; t["Foreign revive"] = "他者の蘇生";
                    t["Self-warp"] = "自己ワープ"; t["Item from nothing"] = "無からのアイテム"; t["Flight"] = "飛行";
                    t["Noclip"] = "ノークリップ"; t["Endless stamina"] = "無限スタミナ"; t["Teleport"] = "テレポート";
                    t["No hunger"] = "空腹なし"; t["Speed"] = "スピード"; t["Impossible landing"] = "ありえない着地";
                    t["Replayed clip"] = "再生されたクリップ"; t["Earrape"] = "爆音"; t["Not speech"] = "音声ではない";
                    t["Nonstop audio"] = "途切れない音声"; t["Kick without being host"] = "ホストでないキック";
                    t["Timer change without being host"] = "ホストでないタイマー変更"; t["Immune to cold/heat"] = "寒さ/暑さ無効";
                    t["Super jump"] = "スーパージャンプ"; t["Spawn request to host"] = "ホストへのスポーン要求"; t["Impossible item"] = "ありえないアイテム";
                    t["Out-of-biome item"] = "バイオーム外のアイテム"; t["Unnatural item"] = "不自然なアイテム";
                    t["Item flood"] = "アイテム大量生成"; t["Forced mute"] = "強制ミュート"; t["Forced run end"] = "強制ラン終了";
                    // "Fling" is written phonetically in katakana, "フリング", matching the word used
                    // earlier in "Anti-Fling Guard".
                    t["Fling"] = "フリング"; t["Ignored a kick"] = "キックを無視"; t["Impossible push"] = "ありえない押し出し";
                    t["Walking on air"] = "空中歩行"; t["Defying gravity"] = "重力無視";
                    // Ends the Japanese case.
                    break;
                // Korean, code "ko". Values in this case attach counter words directly to the
                // number, with no space.
                case "ko":
                    t["Mods"] = "모드";
                    // The counter "개" (things) follows {0} directly: 12 gives "12개 설치됨 (BepInEx의
                    // 정확한 목록)".
                    t["{0} installed (exact list from BepInEx)"] = "{0}개 설치됨 (BepInEx의 정확한 목록)";
                    t["{0} mod(s), shared by their BadScoutWatcher"] = "모드 {0}개 (상대방의 BadScoutWatcher가 공유)";
                    t["{0} identified, {1} unidentified signal(s)"] = "{0}개 식별됨, 식별 불가 신호 {1}개";
                    t["The plugin list has not been read yet."] = "플러그인 목록을 아직 읽지 않았습니다.";
                    t["No mod signals seen from this player yet."] = "이 플레이어의 모드 신호가 아직 감지되지 않았습니다.";
                    // "+ {0} more (...)" also uses "개": 4 gives "그 외 4개 (목록이 너무 길어 전부 공유되지 않음)",
                    // without the leading plus.
                    t["+ {0} more (their list was too long to share in full)"] = "그 외 {0}개 (목록이 너무 길어 전부 공유되지 않음)";
                    t["Not in their shared list (but seen sending data)"] = "공유 목록에 없음 (하지만 데이터 전송이 감지됨)";
                    t["Unidentified signals"] = "식별되지 않은 신호";
                    t["A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration."] = "공유 목록은 플레이어 본인의 모드가 보고한 내용입니다. 수정할 수 있으므로 자진 신고로만 취급하세요.";
                    t["Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."] = "네트워크 데이터를 보내는 모드만 볼 수 있습니다. 정확한 목록은 해당 플레이어에게 BadScoutWatcher 사용을 요청하세요.";
                    t["Unknown Scout"] = "알 수 없는 스카우트"; t["No other players"] = "다른 플레이어 없음"; t["HOST"] = "호스트";
                    // The compact key keeps the plus and uses the people counter "명": 2 gives "+2명
                    // 더".
                    t["TRUSTED"] = "신뢰함"; t["+{0} more"] = "+{0}명 더";
                    t["Coloring / saturation: {0}"] = "채색 / 채도: {0}"; t["Black / white: {0}"] = "검정 / 흰색: {0}";
                    t["Hex:"] = "헥스:"; t["Apply"] = "적용";
                    t["Enter a 6-digit RGB hex code, such as #B51A68."] = "6자리 RGB 헥스 코드를 입력하세요. 예: #B51A68.";
                    // The placeholder moves to the front: a label gives "<label> 기본값으로 되돌리기".
                    t["Reset {0} to default"] = "{0} 기본값으로 되돌리기";
                    t["General"] = "일반"; t["Open on Startup"] = "시작 시 열기";
                    t["Show Warning Banner"] = "경고 배너 표시";
                    t["Show Player Overlay"] = "플레이어 오버레이 표시";
                    t["Colored Player Names"] = "플레이어 이름 색상";
                    t["Reset overlay position (drag it while this menu is open)"] = "오버레이 위치 초기화 (메뉴가 열린 상태에서 드래그)";
                    t["Keybinds"] = "단축키";
                    t["Toggle Menu Key:"] = "메뉴 키:"; t["Press any key..."] = "아무 키나 누르세요...";
                    t["Banner key:"] = "배너 키:"; t["Overlay key:"] = "오버레이 키:";
                    t["Protection Rules"] = "보호 규칙"; t["RPC Shield"] = "RPC 방어막";
                    t["Anti-Fling Guard"] = "날려보내기 방지";
                    t["Opacity"] = "불투명도"; t["Banner background"] = "배너 배경";
                    t["Banner text"] = "배너 글자"; t["Overlay background"] = "오버레이 배경";
                    t["Overlay text"] = "오버레이 글자"; t["Menu background"] = "메뉴 배경";
                    t["Box / bubble"] = "상자 / 말풍선";
                    t["Customize"] = "사용자 지정"; t["Corner Roundness: {0} px"] = "모서리 둥글기: {0} px";
                    t["Color Picker: choose what to color"] = "색상 선택기: 색을 바꿀 대상 선택";
                    t["Editing: {0}"] = "편집 중: {0}"; t["Press a key..."] = "키를 누르세요...";
                    t["None"] = "없음"; t["Clear"] = "지우기"; t["Reset"] = "초기화";
                    t["Extra Detectors"] = "추가 감지기";
                    t["Enable Extra Detectors"] = "추가 감지기 사용";
                    t["Enable all"] = "모두 켜기"; t["Disable all"] = "모두 끄기";
                    t["Test banner"] = "배너 테스트";
                    t["Reset launcher position"] = "실행 버튼 위치 초기화";
                    t["Drag the launcher box to move it; it is shown while this menu is closed."] = "실행 버튼 상자를 드래그해 이동하세요. 이 메뉴가 닫혀 있을 때 표시됩니다.";
                    t["Show Launcher Button"] = "실행 버튼 표시"; t["Launcher key:"] = "실행 버튼 키:";
                    t["Original checks"] = "기본 검사";
                    t["Auto-Kick (Host)"] = "자동 강퇴 (호스트)";
                    t["Anti-Item Flooding (Host)"] = "아이템 도배 방지 (호스트)";
                    t["Refresh"] = "새로고침"; t["● LIVE"] = "● 연결됨"; t["● OFFLINE"] = "● 오프라인";
                    t["Players {0}   Flags {1}   Events {2}"] = "플레이어 {0}   플래그 {1}   이벤트 {2}";
                    // Substituting 1 and 3 gives "원격 동기화: 1/3".
                    t["Remote sync: {0}/{1}"] = "원격 동기화: {0}/{1}";
                    t["No remote players connected; local movement and landing checks are active."] = "연결된 원격 플레이어가 없습니다. 로컬 이동 및 착지 검사가 활성화되어 있습니다.";
                    t["No players are being tracked yet."] = "아직 추적 중인 플레이어가 없습니다.";
                    t["Not connected to Photon. Join a lobby to track players."] = "Photon에 연결되지 않았습니다. 로비에 참가하면 플레이어를 추적합니다.";
                    t["If other players are present, wait for their character sync packets."] = "다른 플레이어가 있다면 캐릭터 동기화 패킷을 기다리세요.";
                    t["[HOST]"] = "[호스트]"; t["[LOCAL]"] = "[로컬]"; t["[TRUSTED]"] = "[신뢰함]";
                    t["Cheating"] = "치팅"; t["High risk"] = "높은 위험"; t["Medium risk"] = "중간 위험";
                    t["Low risk"] = "낮은 위험"; t["Clean"] = "정상";
                    t["Untrust"] = "신뢰 해제"; t["Trust"] = "신뢰"; t["Unmute"] = "음소거 해제"; t["Mute"] = "음소거";
                    t["Kick"] = "강퇴"; t["Ban"] = "밴";
                    t["Latest: {0}  +{1}  ·  {2}"] = "최근: {0}  +{1}  ·  {2}"; t["History ({0})"] = "기록 ({0})";
                    t["Trusted · suspicion scoring is suppressed."] = "신뢰함 · 의심 점수가 적용되지 않습니다.";
                    t["Local player · movement and landing checks are monitored."] = "로컬 플레이어 · 이동 및 착지 검사를 감시 중입니다.";
                    t["Waiting for remote movement data."] = "원격 이동 데이터를 기다리는 중입니다.";
                    t["No recent movement sync received."] = "최근 이동 동기화를 받지 못했습니다.";
                    t["Movement sync active · no detections recorded."] = "이동 동기화 정상 · 기록된 감지 없음.";
                    t["…and {0} older event(s)"] = "…이전 이벤트 {0}개 더";
                    // {1} is followed by "키로" ("with the key"): "1.0" and "F1" give "v1.0  ·  F1
                    // 키로 숨기기".
                    t["v{0}  ·  {1} to hide"] = "v{0}  ·  {1} 키로 숨기기";
                    t["Lobby Watch"] = "로비 감시"; t["Color & Settings"] = "색상 및 설정";
                    // "Unblacklist" becomes "해제", a short word without the blacklist term, as in
                    // the Japanese case.
                    t["Blacklist"] = "블랙리스트"; t["Unblacklist"] = "해제";
                    t["Kick blacklisted players and mods (Host)"] = "블랙리스트 플레이어/모드 강퇴 (호스트)";
                    t["Only the room host can keep players out; as a client you only get a warning."] = "방장만 플레이어를 막을 수 있으며, 클라이언트는 경고만 받습니다.";
                    t["Player blacklist ({0})"] = "플레이어 블랙리스트 ({0})"; t["Mod blacklist ({0})"] = "모드 블랙리스트 ({0})";
                    // The sentence names "로비 감시" and "블랙리스트", the values given to "Lobby Watch"
                    // and "Blacklist" a few lines up, so those three entries change together.
                    t["No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."] = "블랙리스트에 플레이어가 없습니다. 로비 감시에서 플레이어의 블랙리스트 버튼을 사용하세요.";
                    t["Remove"] = "삭제"; t["No blacklisted mods yet."] = "블랙리스트에 모드가 없습니다.";
                    t["Mod name:"] = "모드 이름:"; t["Add"] = "추가";
                    t["A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."] = "블랙리스트 모드를 가진 플레이어는 해당 모드가 있는 동안 강퇴됩니다. 모드를 제거하면 다시 참가할 수 있습니다. 이름은 그것을 포함하는 모든 모드와 일치합니다.";
                    t["Menu size: {0}%"] = "메뉴 크기: {0}%"; t["Reset overlay position"] = "오버레이 위치 초기화";
                    t["Drag the overlay while this menu is open to move it."] = "메뉴가 열린 상태에서 오버레이를 드래그해 옮기세요.";
                    // Substituting 100 gives "글자 크기: 100%".
                    t["Text size: {0}%"] = "글자 크기: {0}%"; t["Language"] = "언어"; t["Translations are machine-written; flag text and logs stay English."] = "번역은 기계 번역이며 플래그 문구와 로그는 영어로 유지됩니다.";
                    t["Menu"] = "메뉴"; t["Banner"] = "배너"; t["Overlay"] = "오버레이";
                    t["Menu boxes / bubbles"] = "메뉴 상자 / 말풍선"; t["Banner title"] = "배너 제목";
                    t["Banner detail"] = "배너 상세"; t["Banner accent bar"] = "배너 강조 막대";
                    t["Overlay names"] = "오버레이 이름"; t["Overlay accent line"] = "오버레이 강조선";
                    t["background"] = "배경"; t["boxes / bubbles"] = "상자 / 말풍선"; t["title"] = "제목"; t["detail"] = "상세";
                    t["accent bar"] = "강조 막대"; t["names"] = "이름"; t["accent line"] = "강조선";

                    // Korean strength words; "Medium" becomes "보통", separate from "중간 위험" given
                    // earlier to "Medium risk".
                    t["Proof"] = "증거"; t["Strong"] = "강함"; t["Medium"] = "보통"; t["Weak"] = "약함";
                    t["Item Flood"] = "아이템 도배"; t["Airborne"] = "공중"; t["Velocity"] = "속도";
                    t["Teleport (original)"] = "텔레포트 (기본)"; t["Landing / Fall"] = "착지 / 낙하";
                    t["Puppeteer"] = "조종자"; t["Force spam"] = "강제 스팸"; t["Foreign revive"] = "타인 부활";
                    t["Self-warp"] = "자가 워프"; t["Item from nothing"] = "무에서 생긴 아이템"; t["Flight"] = "비행";
                    t["Noclip"] = "노클립"; t["Endless stamina"] = "무한 스태미나"; t["Teleport"] = "텔레포트";
                    t["No hunger"] = "배고픔 없음"; t["Speed"] = "속도"; t["Impossible landing"] = "불가능한 착지";
                    // Korean replaces "Earrape" with its own phrase, "귀 테러", as the Russian,
                    // Arabic, Chinese and Japanese cases do.
                    t["Replayed clip"] = "재생된 클립"; t["Earrape"] = "귀 테러"; t["Not speech"] = "음성 아님";
                    t["Nonstop audio"] = "끊김 없는 오디오"; t["Kick without being host"] = "호스트 아닌 강퇴";
                    t["Timer change without being host"] = "호스트 아닌 타이머 변경"; t["Immune to cold/heat"] = "추위/더위 면역";
                    t["Super jump"] = "슈퍼 점프"; t["Spawn request to host"] = "호스트에 소환 요청"; t["Impossible item"] = "불가능한 아이템";
                    t["Out-of-biome item"] = "바이옴 밖 아이템"; t["Unnatural item"] = "부자연스러운 아이템";
                    t["Item flood"] = "아이템 도배"; t["Forced mute"] = "강제 음소거"; t["Forced run end"] = "강제 런 종료";
                    t["Fling"] = "날려보내기"; t["Ignored a kick"] = "강퇴 무시"; t["Impossible push"] = "불가능한 밀치기";
                    t["Walking on air"] = "공중 걷기"; t["Defying gravity"] = "중력 무시";
                    // Ends the Korean case, the last one in the switch.
                    break;
            }
            // Returns the dictionary built above: filled for one of the ten listed codes, empty
            // for any other code or for null. The table is rebuilt from scratch on every call, so
            // any caching or reuse is up to the receiver.
            return t;
        }
    }
}
