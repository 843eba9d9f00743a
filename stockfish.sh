#!/usr/bin/env bash
# Installs Debian's stockfish where it is missing and links its binary where GameState looks for
# the engine (src/Assets/StockFish/stockfish-windows-x86-64-sse41-popcnt.exe, ignored by git).
set -e
cd "$(dirname "$0")"
if [ ! -x /usr/games/stockfish ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq stockfish > /dev/null
fi
mkdir -p src/Assets/StockFish
ln -sf /usr/games/stockfish src/Assets/StockFish/stockfish-windows-x86-64-sse41-popcnt.exe
