#!/bin/bash
# Test NTFS volume images (Debian's ntfs-3g; run as root, FUSE needed).
#   make_ntfs_image.sh IMAGE SIZE_MB [SRC_DIR]    new image (512-byte sectors), SRC_DIR's tree copied in
#   make_ntfs_image.sh --exec IMAGE 'COMMANDS'     mount IMAGE, run COMMANDS (bash) inside it, unmount
# A new image drops the stand-in's journal files of an older one (IMAGE.usnjrnl*).
set -e
if ! command -v mkntfs >/dev/null || ! command -v ntfs-3g >/dev/null; then
	echo "make_ntfs_image.sh: ntfs-3g is missing (apt-get install ntfs-3g)" >&2; exit 2
fi
# mount in the foreground (no_detach) so that the unmount can wait until the image is written
mount_img() {
	mnt="$(mktemp -d /tmp/ntfsmnt.XXXXXX)"
	ntfs-3g -o no_detach "$1" "$mnt" >/dev/null 2>&1 & pid=$!
	trap umount_img EXIT
	for _ in $(seq 100); do mountpoint -q "$mnt" && return 0; kill -0 $pid 2>/dev/null || break; sleep 0.1; done
	echo "make_ntfs_image.sh: cannot mount $1" >&2; exit 1
}
umount_img() {
	mountpoint -q "$mnt" && { fusermount -u "$mnt" 2>/dev/null || umount "$mnt"; }
	wait $pid 2>/dev/null || true
	rmdir "$mnt"
}
if [ "$1" = "--exec" ]; then
	mount_img "$2"
	(cd "$mnt" && bash -ec "$3")
	exit 0
fi
img="$1"; size="${2:-16}"; src="$3"
[ -n "$img" ] || { echo "usage: $0 IMAGE SIZE_MB [SRC_DIR] | --exec IMAGE 'COMMANDS'" >&2; exit 2; }
rm -f "$img" "$img".usnjrnl*
truncate -s "${size}M" "$img"
mkntfs -F -Q -s 512 -L TESTVOL "$img" >/dev/null 2>&1
if [ -n "$src" ]; then
	mount_img "$img"
	cp -r "$src"/. "$mnt"/
fi
