// The error of a query to the game's server is WWWServerQueryErrorCode under the name the
// multiplayer code uses: one enum, two names.
global using MultiplayerWWWErrorCode = WWWServerQueryErrorCode;
