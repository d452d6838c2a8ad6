#!/usr/bin/env bash
# Runs a command in a network namespace of its own, so that what the server sends (UDP broadcasts,
# mDNS, telemetry) never reaches this machine's network: a veth pair whose both ends stay inside it,
# 10.200.0.1/24 with a default route via 10.200.0.2. stubs/bin comes first on PATH, so the power and
# firewall commands are the stand-ins. Needs root. Usage: bash netns.sh <command> [args...]
set -eu
root=$(cd "$(dirname "$0")" && pwd)
command -v ip >/dev/null || { apt-get update -qq && apt-get install -y -qq iproute2 >/dev/null; }
ns=mouselink-$$
ip netns add "$ns"
trap 'ip netns del "$ns"' EXIT
ip -n "$ns" link add veth-ml0 type veth peer name veth-ml1
ip -n "$ns" addr add 10.200.0.1/24 dev veth-ml0
ip -n "$ns" link set lo up
ip -n "$ns" link set veth-ml0 up
ip -n "$ns" link set veth-ml1 up
ip -n "$ns" route add default via 10.200.0.2
ip netns exec "$ns" env PATH="$root/stubs/bin:$PATH" "$@"
